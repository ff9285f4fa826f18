/*
 * String constants: key names whose values equal the constant names, three media folder names and
 * two Italian user-facing messages. Because they are const, their values are copied into calling
 * code at compile time, so edits take effect only after dependent code is rebuilt.
 */
namespace EltaNia.Helpers
{
    public class NotificationHelper
    {
        /// <summary>
        /// Each key's value matches its constant name exactly, so renaming a constant need not
        /// change the string it supplies.
        /// </summary>
        public const string USERNAME = "USERNAME";
        public const string PASSWORD = "PASSWORD";
        public const string CODE = "CODE";
        public const string URL_LOGO = "URL_LOGO";
        public const string STYLE = "STYLE";
        public const string CALENDAR = "CALENDAR";
        public const string UID = "UID";
        public const string REFRESH_COLOR = "REFRESH_COLOR";
        public const string REFRESH_GRID_IMAGE = "REFRESH_GRID_IMAGE";
        public const string CANCEL_OBJECT = "CANCEL_OBJECT";
        public const string UNSUBSCRIBE_ALL = "UNSUBSCRIBE_ALL";
        public const string STOP_TIMER_UPLOAD = "STOP_TIMER_UPLOAD";
        public const string STOP_TIMER_GPS = "STOP_TIMER_GPS";
        /// <summary>
        /// Unlike the keys above, these values differ from their constant names.
        /// </summary>
        public const string PHOTO_FOLDER = "Foto";
        public const string AUDIO_FOLDER = "Audio";
        public const string VIDEO_FOLDER = "Video";
        public const string NEWSLETTER_GDPR = "Desidero ricevere la newsletter mensile Lumenix";
        public const string NO_INTERNET_CONNECTION = "Nessuna connessione ad internet disponibile";
    }
}
