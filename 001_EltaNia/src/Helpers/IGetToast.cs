namespace EltaNia.Helpers
{
    public interface IGetToast
    {
        /// <summary>
        /// All three arguments are required, and delayLong has no default.
        /// </summary>
        void GetToast(string message, string title, bool delayLong);
    }
}
