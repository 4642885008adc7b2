/*
 * Command-line host that maps the update library's interfaces to classes in a Unity container,
 * resolves the auto-update service from it and runs one update for the given installed version and
 * project type. The container must be built before Resolve, because the service's dependencies are
 * created from these registrations. The result becomes the exit code.
 */
using System;
using System.Diagnostics;
using Torritix.Services.SupportAssist.ApplicationSettings;
using Torritix.Services.SupportAssist.AutoUpgradeHelper;
using Torritix.Services.SupportAssist.DomainModel;
using Torritix.Services.SupportAssist.DomainModel.Generated;
using Torritix.Services.SupportAssist.DownloadManager;
using Torritix.Services.SupportAssist.SupportAssistCore;
using Unity;

namespace AutoUpdateExample
{
    /// <summary>
    /// Does the host's part: joins the library's classes in a Unity container, sets the settings
    /// and runs the self-upgrade.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// The types are registered without a lifetime, so each Resolve creates new objects; only
        /// the settings object is one shared instance.
        /// </summary>
        public static IUnityContainer CreateContainer(string serverUrl, string downloadFolder)
        {
            IUnityContainer container = new UnityContainer();
            container.RegisterType<IAutoUpdate, AutoUpdate>();
            container.RegisterType<ISupportAssistInstallerPackage, SupportAssistInstallerPackage>();
            container.RegisterType<IConfigurationReaderWriter, ConfigurationReaderWriter>();
            container.RegisterType<ISupportAssistAgentCatalogFileReader, SupportAssistAgentCatalogFileReader>();
            container.RegisterType<ISupportAssistAgentHashDbFileReader, SupportAssistAgentHashDbFileReader>();
            container.RegisterType<IDownloadManager, WebDownloadManager>();
            container.RegisterType<ISupportAssistAgentCommonConfigurationReader, SupportAssistAgentCommonConfigurationReader>();
            // The initializer runs after the constructor, so the given folder replaces the default
            // download path while the file names keep their defaults.
            container.RegisterInstance<IAutoUpdateSettings>(new AutoUpdateSettings { FtpServerUrl = serverUrl, TemporaryDownloadPath = downloadFolder });
            return container;
        }

        public static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("Usage: AutoUpdateExample.exe <serverUrl> <downloadFolder> <installedVersion> <projectType>");
                // Exit code 2 marks wrong usage, apart from 0 (upgraded) and 1 (no upgrade).
                return 2;
            }

            // The true argument sends trace output to standard error, which keeps it apart from
            // the result line on standard output.
            Trace.Listeners.Add(new ConsoleTraceListener(true));
            IAutoUpdate autoUpdate = CreateContainer(args[0], args[1]).Resolve<IAutoUpdate>();
            SupportAssistAgentConfiguration configuration;
            // Enum.Parse is case-sensitive and accepts a member name such as SRC_2_0 or its number
            // ("3"); any other text throws ArgumentException before the update runs.
            bool upgraded = autoUpdate.TriggerAutoUpdate(args[2], "true", (EProjectType)Enum.Parse(typeof(EProjectType), args[3]), out configuration);
            Console.WriteLine(upgraded ? "Upgrade started." : "No upgrade.");
            return upgraded ? 0 : 1;
        }
    }
}
