using CalbeVo;
using System;
using System.Threading.Tasks;

namespace EltaNia.Services
{
    /// <summary>
    /// Sends the app's error logs to the back end. SendLog never throws: a log that cannot be sent
    /// is dropped, so the catch blocks that call it stay safe.
    /// </summary>
    public class Logger
    {
        public static Logger INSTANCE { get; } = new Logger();

        private Logger()
        {
        }

        /// <summary>
        /// Callers do not wait for it; the Task is returned only so that they can.
        /// </summary>
        public async Task SendLog(Log log)
        {
            try
            {
                UpdateLogRequest request = new UpdateLogRequest(log.NameFunction, log.Message, log.MessageException, log.Section, log.Level, log.Username, log.DeviceInfo, log.DebugError);
                await ServiceClient.SendData("SharedWS/SendLog", request, null, true);
            }
            catch (Exception)
            {
            }
        }
    }
}
