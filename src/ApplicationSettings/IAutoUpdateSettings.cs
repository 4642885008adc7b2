namespace Torritix.Services.SupportAssist.ApplicationSettings
{
    /// <summary>
    /// Where the update server is and which file names the download folder holds.
    /// </summary>
    public interface IAutoUpdateSettings
    {
        string TemporaryDownloadPath { get; }

        string FtpServerUrl { get; }

        string CatalogFileName { get; }

        string CompressedCatalogFileName { get; }

        string CompressedDriverModellogFileName { get; }

        string HashDbCatalogFileName { get; }

        string CommonConfigurationFileName { get; }

        string SupportAssistAgentExeFileName { get; }
    }
}
