/*
 * Recursively copies a directory tree: it creates the destination if needed, copies the top-level
 * files, then repeats for each subfolder. For example, logs/a.txt and logs/sub/b.txt become
 * dest/a.txt and dest/sub/b.txt.
 */
using System.IO;

namespace WelteZa.Common.ExceptionHandler
{
    internal static class FileExtension
    {
        public static void CopyDirectory(string sourceDirectory, string destinationDirectory)
        {
            if (!Directory.Exists(destinationDirectory))
            {
                Directory.CreateDirectory(destinationDirectory);
            }

            string[] files = Directory.GetFiles(sourceDirectory);
            string[] folders = Directory.GetDirectories(sourceDirectory);

            foreach (string file in files)
            {
                string fileName = Path.GetFileName(file);
                string destFilePath = Path.Combine(destinationDirectory, fileName);
                // File.Copy without overwrite throws if the destination file already exists, which
                // stops the rest of the copy.
                File.Copy(file, destFilePath);
            }

            foreach (string folder in folders)
            {
                string folderName = Path.GetFileName(folder);
                string destFolderPath = Path.Combine(destinationDirectory, folderName);
                CopyDirectory(folder, destFolderPath);
            }
        }
    }
}
