/*
 * Makes an image pulse by fading its opacity to 0.2 over 2 seconds and back to 1 over 2 seconds.
 * StartFade sets a shared flag, runs one pulse at once, and starts a timer that repeats the pulse
 * every 4.5 seconds while the flag stays true. StopFade clears the flag, so the timer ends at its
 * next tick and any pulse already running finishes. Errors thrown while starting are logged with
 * the session's user name.
 */
using EltaNia.Services;
using CalbeVo;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace EltaNia.CustomRenderer
{
    public class ImageFaded : Image
    {
        private bool _isTimerStarted = false;
        public void StartFade()
        {
            try
            {
                _isTimerStarted = true;

                // Each pulse lasts 4 seconds, so a 4.5-second period leaves about half a second at
                // full opacity between pulses.
                Device.StartTimer(TimeSpan.FromSeconds(4.5), () =>
                {

                    // Returning false tells Device.StartTimer to stop repeating, which is how
                    // StopFade ends the loop.
                    if (!_isTimerStarted)
                        return false;

                    // FadeTo animates the view, so the work is marshalled onto the main thread.
                    Task.Run(() => Device.BeginInvokeOnMainThread(async () =>
                    {
                        await this.FadeTo(0.2, 2000);
                        await this.FadeTo(1, 2000);
                    }));

                    return _isTimerStarted;
                });

                Task.Run(() => Device.BeginInvokeOnMainThread(async () =>
                {
                    await this.FadeTo(0.2, 2000);
                    await this.FadeTo(1, 2000);
                }));
            }
            catch (Exception ex)
            {
                // A null Session.User is replaced with an empty UserClient so the log entry still
                // gets a Username.
                Logger.INSTANCE.SendLog(new Log(DateTime.Now, "ImageFaded", "StartFade", string.Empty, ex.ToString(), string.Empty, (Session.User ?? new UserClient()).Username, Session.DeviceInfo, string.Empty));
            }
        }

        public void StopFade()
        {
            _isTimerStarted = false;
        }
    }
}
