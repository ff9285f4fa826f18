// Stand-in for Xamarin.Essentials: SecureStorage. The values live in a JSON file in the app's
// data folder (FileSystem.AppDataDirectory), so they last from one start to the next. Every call
// reads the file as it is now; nothing is cached. Unlike the phone's keystore the file is not
// encrypted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static readonly object fileLock = new object();

        /// <summary>
        /// The value stored under the key, or null when the key was never set.
        /// </summary>
        public static Task<string> GetAsync(string key)
        {
            lock (fileLock)
            {
                return Task.FromResult(ReadValues().TryGetValue(key, out string value) ? value : null);
            }
        }

        /// <summary>
        /// Stores the value under the key and writes the file at once.
        /// </summary>
        public static Task SetAsync(string key, string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            lock (fileLock)
            {
                Dictionary<string, string> values = ReadValues();
                values[key] = value;
                File.WriteAllText(StorageFile(), JsonConvert.SerializeObject(values));
            }
            return Task.CompletedTask;
        }

        private static string StorageFile()
        {
            return Path.Combine(FileSystem.AppDataDirectory, "securestorage.json");
        }

        private static Dictionary<string, string> ReadValues()
        {
            string file = StorageFile();
            return File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
        }
    }
}
