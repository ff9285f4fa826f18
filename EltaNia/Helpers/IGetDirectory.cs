/*
 * Declares a contract that returns a directory path for an app GUID.
 */
namespace EltaNia.Helpers
{
    public interface IGetDirectory
    {
        string GetDirectoryPath(string appGuid);
    }
}
