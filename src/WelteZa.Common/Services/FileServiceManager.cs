using System;
using System.IO;

namespace WelteZa.Common.Services
{
    /// <summary>
    /// Hands out the paths and file services of the program's data folder.
    /// </summary>
    public class FileServiceManager
    {
        public FileServiceManager(string rootPath)
        {
            RootPath = rootPath;
        }

        /// <summary>
        /// The program's data folder in the user's local application data; a test may set another.
        /// </summary>
        public static FileServiceManager Default { get; set; } = new FileServiceManager(
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WelteZa"));

        public string RootPath { get; }

        /// <summary>
        /// The full path of a file or folder in the data folder; the data folder itself is created.
        /// </summary>
        public string GetFilePath(string name)
        {
            Directory.CreateDirectory(RootPath);
            return Path.Combine(RootPath, name);
        }

        /// <summary>
        /// The file service of a file in the data folder.
        /// </summary>
        public IFileService GetFileService(string name) => new FileService(GetFilePath(name));
    }
}
