using System;

namespace Torritix.Services.SupportAssist.CommonUtilities
{
    /// <summary>
    /// Facts about this machine.
    /// </summary>
    public static class SystemUtility
    {
        public static bool Is64Bit
        {
            get { return Environment.Is64BitOperatingSystem; }
        }
    }
}
