namespace EltaNia.Helpers
{
    public interface IGetToast
    {
        /// <summary>
        /// title is empty and delayLong false unless the caller passes them.
        /// </summary>
        void GetToast(string message, string title = "", bool delayLong = false);
    }
}
