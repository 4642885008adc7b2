using System.IO;

namespace Torritix.Services.SupportAssist.CommonUtilities
{
    /// <summary>
    /// Folder operations.
    /// </summary>
    public static class DirectoryUtility
    {
        /// <summary>
        /// Creates the folder and its parents; an existing folder is kept.
        /// </summary>
        public static void CreateDirectory(string directoryPath)
        {
            Directory.CreateDirectory(directoryPath);
        }

        /// <summary>
        /// Deletes the folder with all it holds; a missing folder is no error.
        /// </summary>
        public static void DeleteDirectory(string directoryPath)
        {
            if (Directory.Exists(directoryPath))
            {
                Directory.Delete(directoryPath, true);
            }
        }

        /// <summary>
        /// Deletes the files directly in the folder.
        /// </summary>
        public static void DeleteFilesInDirectory(string directoryPath)
        {
            foreach (string filePath in Directory.GetFiles(directoryPath))
            {
                File.Delete(filePath);
            }
        }
    }
}
