// Stand-in for the back end: the SharedWS endpoints (parameters and logs).
using CalbeVo;

namespace Server
{
    public partial class BackEnd
    {
        private void MapShared()
        {
            endpoints["SharedWS/GetApplicationParameter"] = call => Ok(Store.Parameters);

            endpoints["SharedWS/SendLog"] = call =>
            {
                Store.Logs.Add(call.Read<UpdateLogRequest>());
                return Ok();
            };
        }
    }
}
