/*
 * Fixed log texts of the update flows. Exception_Message takes one string.Format argument, and the
 * texts ending in ": " are prefixes that have text appended after them.
 */
namespace Torritix.Services.SupportAssist.CommonUtilities
{
    /// <summary>
    /// Texts of the update flows' log entries.
    /// </summary>
    public static class TraceLogConstant
    {
        public const string AutoUpgradeHelper = "AutoUpgradeHelper: ";
        public const string Exception_Message = "Exception thrown: {0}";
        public const string AutoUpgradeHelper_Auto_Update_Success = "AutoUpgradeHelper: Auto update success";
        public const string AutoUpgradeHelper_Auto_Update_Failure = "AutoUpgradeHelper: Auto update failed";
        public const string AutoUpgradeHelper_Downloading_SRE_HASHDB_File_Exception = "AutoUpgradeHelper: Exception while downloading the SRE hash database file: ";
    }
}
