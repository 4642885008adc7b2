using System;
using System.IO;
using System.Security.Cryptography;

namespace Torritix.Services.SupportAssist.CommonUtilities
{
    /// <summary>
    /// Hashes of downloaded files, as the catalogs give them.
    /// </summary>
    public static class HashUtility
    {
        /// <summary>
        /// SHA-256 of the file as hexadecimal text.
        /// </summary>
        public static string GetHashFromFile(string filePath)
        {
            using (FileStream stream = File.OpenRead(filePath))
            using (SHA256 sha256 = SHA256.Create())
            {
                return BitConverter.ToString(sha256.ComputeHash(stream)).Replace("-", string.Empty);
            }
        }
    }
}
