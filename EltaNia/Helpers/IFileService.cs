/*
 * Declares a contract that saves a stream under a name and location and returns a string.
 */
namespace EltaNia.Helpers
{
    public interface IFileService
    {
        string SaveFile(string name, System.IO.Stream data, string location = "temp");
    }
}
