/*
 * Declares an asynchronous conversion from a source path to a destination path.
 */
using System.Threading.Tasks;

namespace EltaNia.Helpers
{
    public interface IVideoConverter
    {
        Task Convert(string sourcePath, string destinationPath);
    }
}
