/*
 * Creates a new empty folder with a random name under AutoUpgradeHelperTests in the temp path for
 * each call.
 */
using System.IO;

namespace AutoUpgradeHelper.Tests
{
    internal static class TestFolder
    {
        public static string New()
        {
            string folder = Path.Combine(Path.GetTempPath(), "AutoUpgradeHelperTests", Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
