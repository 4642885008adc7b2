using System.IO;

namespace Torritix.Services.SupportAssist.CommonUtilities
{
    /// <summary>
    /// File operations that tolerate a missing file and create the target folder.
    /// </summary>
    public static class FileUtility
    {
        /// <summary>
        /// Deletes the file; a missing file or folder is no error.
        /// </summary>
        public static void DeleteFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// Copies the file, overwriting the target.
        /// </summary>
        public static void CopyFile(string sourceFilePath, string targetFilePath)
        {
            DirectoryUtility.CreateDirectory(Path.GetDirectoryName(targetFilePath));
            File.Copy(sourceFilePath, targetFilePath, true);
        }

        /// <summary>
        /// Moves the file, overwriting the target.
        /// </summary>
        public static void MoveFile(string sourceFilePath, string targetFilePath)
        {
            DirectoryUtility.CreateDirectory(Path.GetDirectoryName(targetFilePath));
            DeleteFile(targetFilePath);
            File.Move(sourceFilePath, targetFilePath);
        }
    }
}
