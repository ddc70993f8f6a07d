using System.IO;

namespace WelteZa.Common.Services
{
    /// <summary>
    /// Reads and writes the text of one file.
    /// </summary>
    public interface IFileService
    {
        /// <summary>
        /// The text of the file, or null when there is no file.
        /// </summary>
        string? Read();

        void Write(string text);
    }

    internal class FileService : IFileService
    {
        private readonly string path;

        public FileService(string path)
        {
            this.path = path;
        }

        public string? Read() => File.Exists(path) ? File.ReadAllText(path) : null;

        /// <summary>
        /// Writes a temporary file first and then moves it over the file, so a failed write leaves
        /// the old text.
        /// </summary>
        public void Write(string text)
        {
            var temp = path + ".tmp";
            File.WriteAllText(temp, text);
            File.Move(temp, path, true);
        }
    }
}
