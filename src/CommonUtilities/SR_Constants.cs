namespace Torritix.Services.SupportAssist.CommonUtilities
{
    /// <summary>
    /// Names of the files that earlier update runs leave in the download folder.
    /// </summary>
    public static class SR_Constants
    {
        public const string TempCompressedSAInstallerCabFileName = "SupportAssistInstallerCompressed.cab";
        public const string TempSARegistryPatchCabFileName = "SupportAssistRegistryPatch.cab";
        public const string TempForceUpdateCabFileName = "SupportAssistForceUpdate.cab";
        public const string CompressedSRE = "SRECompressed.cab";
    }
}
