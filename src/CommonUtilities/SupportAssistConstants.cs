namespace Torritix.Services.SupportAssist.CommonUtilities
{
    /// <summary>
    /// Constants of the agent's update flows.
    /// </summary>
    public static class SupportAssistConstants
    {
        public const string HttpForwardSlash = "/";
        public const string RunAsVerb = "runas";

        /// <summary>
        /// Catalog version of the single-agent catalog layout.
        /// </summary>
        public const string SupportAssistAgentCabVersion = "1.0";

        /// <summary>
        /// WMI class and property of the Marvell rule, whose value is read from the registry.
        /// </summary>
        public const string WMIResultClass = "Win32_PnPSignedDriver";
        public const string WMPropertyMarvell = "DriverVersion";

        /// <summary>
        /// Subject name of the certificate that signs every downloaded file.
        /// </summary>
        public const string CertificateSubjectName = "Torritix Inc.";

        /// <summary>
        /// Folders under CommonApplicationData for the hash databases.
        /// </summary>
        public const string LocalAntiVirusDbPath_SRC = "/Torritix/SupportAssistAgent/SRC/AntiVirusDb";
        public const string LocalAntiVirusDbPath_Pro = "/Torritix/SupportAssistAgent/Pro/AntiVirusDb";
        public const string LocalAntiVirusDbPath_Consumer = "/Torritix/SupportAssistAgent/Consumer/AntiVirusDb";
    }
}
