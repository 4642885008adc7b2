/*
 * Signs published files by running osslsigncode with certificate and key PEM files from the
 * TestData folder beside the test binaries. The signer name picks the file pair, so "signer" and
 * "other" give two distinct subjects.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace AutoUpgradeHelper.Tests
{
    /// <summary>
    /// Signs files with osslsigncode and the throwaway certificates in TestData.
    /// </summary>
    internal static class Signer
    {
        public const string ProductSigner = "signer";
        public const string OtherSigner = "other";

        public static readonly string DataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TestData");

        public static void Sign(string file, string signer = ProductSigner)
        {
            // osslsigncode writes to a separate output, so the original is moved aside and the
            // signed copy takes its path.
            string unsigned = file + ".unsigned";
            File.Move(file, unsigned);
            ProcessStartInfo startInfo = new ProcessStartInfo("osslsigncode", string.Format("sign -certs \"{0}\" -key \"{1}\" -in \"{2}\" -out \"{3}\"",
                Path.Combine(DataFolder, signer + "-cert.pem"), Path.Combine(DataFolder, signer + "-key.pem"), unsigned, file)) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(startInfo))
            {
                // Reading all output before WaitForExit keeps the child from blocking on a full
                // pipe.
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    // On failure the input stays under its .unsigned name and nothing is left at
                    // the original path.
                    throw new IOException("osslsigncode failed for " + file);
                }
            }
            File.Delete(unsigned);
        }

        public static void FlipByte(string file, int offset)
        {
            byte[] content = File.ReadAllBytes(file);
            // Toggles the lowest bit, so the length stays the same and the content changes; an
            // offset past the end throws.
            content[offset] ^= 1;
            File.WriteAllBytes(file, content);
        }
    }
}
