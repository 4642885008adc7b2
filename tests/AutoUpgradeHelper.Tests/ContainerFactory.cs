using System.IO;
using Torritix.Services.SupportAssist.ApplicationSettings;
using Torritix.Services.SupportAssist.AutoUpgradeHelper;
using Torritix.Services.SupportAssist.DomainModel;
using Torritix.Services.SupportAssist.DownloadManager;
using Torritix.Services.SupportAssist.SupportAssistCore;
using Unity;

namespace AutoUpgradeHelper.Tests
{
    /// <summary>
    /// Joins the library's classes in a Unity container, as the host does.
    /// </summary>
    internal static class ContainerFactory
    {
        public static IUnityContainer Create(string serverUrl, string downloadFolder)
        {
            IUnityContainer container = new UnityContainer();
            container.RegisterType<IAutoUpdate, AutoUpdate>();
            container.RegisterType<ISupportAssistInstallerPackage, SupportAssistInstallerPackage>();
            container.RegisterType<IConfigurationReaderWriter, ConfigurationReaderWriter>();
            container.RegisterType<ISupportAssistAgentCatalogFileReader, SupportAssistAgentCatalogFileReader>();
            container.RegisterType<ISupportAssistAgentHashDbFileReader, SupportAssistAgentHashDbFileReader>();
            container.RegisterType<IDownloadManager, WebDownloadManager>();
            container.RegisterType<ISupportAssistAgentCommonConfigurationReader, SupportAssistAgentCommonConfigurationReader>();
            container.RegisterInstance<IAutoUpdateSettings>(new AutoUpdateSettings { FtpServerUrl = serverUrl, TemporaryDownloadPath = downloadFolder });
            return container;
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "AutoUpgradeHelperTests", Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
