/*
 * Drives the auto-update jobs end to end: each test publishes a signed package, catalog cab or
 * hash database cab into the server's folder, then calls IAutoUpdate or
 * ISupportAssistInstallerPackage resolved from one container built with the server URL and a fresh
 * download folder. The catalog cab always bundles the product catalog, the periodic and common
 * configurations and the hash database catalog, so flags and the premium settings come from that
 * one cab. Installers run after the call returns, so tests poll for their output files or sleep
 * before checking that none appeared. Signing happens before hashing, so catalog hashes match the
 * served bytes.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using AutoUpdateExample;
using Microsoft.CSharp;
using Torritix.Services.SupportAssist.AutoUpgradeHelper;
using Torritix.Services.SupportAssist.CommonUtilities;
using Torritix.Services.SupportAssist.DomainModel;
using Torritix.Services.SupportAssist.DomainModel.Generated;
using Unity;
using Xunit;

namespace AutoUpgradeHelper.Tests
{
    /// <summary>
    /// The download jobs end to end, against signed files served over HTTP from 127.0.0.1.
    /// </summary>
    public class JobTests : IDisposable
    {
        /// <summary>
        /// SRE is excluded for every 3.5.x version by the regex, and Bradbury is switched on.
        /// </summary>
        private const string Configuration = "<SupportAssistAgentConfiguration><PeriodicConfiguration><SreExcludeVersions><Version>^3\\.5\\.</Version></SreExcludeVersions>" +
            "<IsBradburyEnabled>true</IsBradburyEnabled></PeriodicConfiguration></SupportAssistAgentConfiguration>";
        private const string CommonConfiguration = "<SupportAssistAgentCommonConfiguration><IsPremimumPlusEnabled>true</IsPremimumPlusEnabled>" +
            "<UpgradeToPremiumPlusUrl>https://upgrade.example/</UpgradeToPremiumPlusUrl></SupportAssistAgentCommonConfiguration>";

        private readonly UpdateServer server = new UpdateServer();
        private readonly string downloadFolder = TestFolder.New();
        // Where the installer command of the catalog's product copies the package.
        private readonly string installed = Path.Combine(TestFolder.New(), "installed.exe");
        private readonly IUnityContainer container;

        public JobTests()
        {
            container = Program.CreateContainer(server.Url, downloadFolder);
        }

        public void Dispose()
        {
            server.Dispose();
        }

        /// <summary>
        /// Lowercase hex of the SHA-256, 64 characters, in the form written into DownloadFilehash.
        /// </summary>
        private static string Hash(string file)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                return string.Concat(sha256.ComputeHash(File.ReadAllBytes(file)).Select(value => value.ToString("x2")));
            }
        }

        private static void WaitFor(string file)
        {
            // Polls up to 100 times at 100 ms, about ten seconds, because installs finish after
            // the triggering call returns.
            for (int attempt = 0; attempt < 100 && !File.Exists(file); attempt++)
            {
                Thread.Sleep(100);
            }
            Assert.True(File.Exists(file), file + " was not written");
        }

        /// <summary>
        /// Publishes a signed agent package: a program that leaves "&lt;itself&gt;.ran" when it runs.
        /// </summary>
        /// <returns>its SHA-256</returns>
        private string PublishAgent(bool signed = true)
        {
            string agent = Path.Combine(server.Folder, "Agent.exe");
            // Compiles a one-line program whose only effect is writing a ".ran" file beside
            // wherever it was started from, which shows where and whether it ran.
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters { GenerateExecutable = true, OutputAssembly = agent },
                "class Agent { static void Main() { System.IO.File.WriteAllText(System.Reflection.Assembly.GetEntryAssembly().Location + \".ran\", \"ran\"); } }");
            Assert.Empty(results.Errors);
            if (signed)
            {
                Signer.Sign(agent);
            }
            // Hashed after signing, since signing rewrites the file.
            return Hash(agent);
        }

        /// <summary>
        /// Publishes a cabinet of the given file names and contents, signed unless signer is null.
        /// </summary>
        /// <returns>its SHA-256</returns>
        private string PublishCab(string name, string signer, params string[] namesAndContents)
        {
            string staging = TestFolder.New();
            // Entries are read as name, content pairs; integer division drops a trailing unpaired
            // entry.
            string[] files = new string[namesAndContents.Length / 2];
            for (int file = 0; file < files.Length; file++)
            {
                files[file] = Path.Combine(staging, namesAndContents[2 * file]);
                File.WriteAllText(files[file], namesAndContents[2 * file + 1]);
            }
            string cab = Path.Combine(server.Folder, name);
            CabUtility.Compress(files, cab);
            if (signer != null)
            {
                // Signing comes after compression so the signature covers the finished cab.
                Signer.Sign(cab, signer);
            }
            return Hash(cab);
        }

        private void PublishCatalog(string bundle, string hashDb = "<HashDB />", string signer = Signer.ProductSigner, string name = "SupportAssistAgentCatalogCompressed.cab")
        {
            // The four XML files the jobs read out of the catalog cab; only the bundle and hash
            // database vary between tests.
            PublishCab(name, signer, "SupportAssistAgentCatalog.xml", "<TorritixSoftware>" + bundle + "</TorritixSoftware>",
                "SupportAssistAgentConfiguration.xml", Configuration, "SupportAssistAgentHashDbCatalog.xml", hashDb, "SupportAssistAgentCommonConfiguration.xml", CommonConfiguration);
        }

        /// <summary>
        /// A per-product catalog offering version 3.6.0.0 to consumers; its installer copies the
        /// package to the installed path.
        /// </summary>
        private string ProductBundle(string hash)
        {
            // Command 'cp' with the installed path as its parameter makes a finished install
            // visible as that file.
            return string.Format("<Bundle CatalogVersion='2.0' BaseLocation='{0}/'><ConsumerProducts><Product ID='C' DisplayName='Consumer' DownloadPathURL='Agent.exe' DownloadFilehash='{1}' Command='cp' InstallParams2='{2}'>" +
                "<Version MajorVersion='3' MinorVersion='6' BuildNumber='0' Revision='0' /></Product></ConsumerProducts></Bundle>", server.Url, hash, installed);
        }

        [Fact]
        public void SelfUpgradeInstallsTheNewerProduct()
        {
            PublishCatalog(ProductBundle(PublishAgent()));
            IAutoUpdate autoUpdate = container.Resolve<IAutoUpdate>();
            SupportAssistAgentConfiguration configuration;

            Assert.True(autoUpdate.CheckForHigherVersion("3.5.0.0", EProjectType.SRC_1_0));
            Assert.False(autoUpdate.CheckForHigherVersion("3.6.0.0", EProjectType.SRC_1_0));

            Assert.True(autoUpdate.TriggerAutoUpdate("3.5.0.0", "true", EProjectType.SRC_1_0, out configuration));
            Assert.True(configuration.PeriodicConfiguration.IsBradburyEnabled);
            WaitFor(installed);

            // Deleting the copy lets the second, configuration-less overload prove it installs
            // again on its own.
            File.Delete(installed);
            Assert.True(autoUpdate.TriggerAutoUpdate("3.5.0.0", "true", EProjectType.SRC_1_0));
            WaitFor(installed);
        }

        [Fact]
        public void SingleAgentCatalogDownloadsAndStartsTheAgent()
        {
            string hash = PublishAgent();
            // CatalogVersion is set to the single-agent cab version, and both TargetOS entries
            // point at the same signed agent and hash.
            PublishCatalog(string.Format("<Bundle CatalogVersion='{0}' BaseLocation='{1}/'><Product><Version MajorVersion='3' MinorVersion='6' BuildNumber='0' Revision='0' />" +
                "<TargetOSes><TargetOS DownloadPathURL='Agent.exe' DownloadFilehash='{2}' /><TargetOS DownloadPathURL='Agent.exe' DownloadFilehash='{2}' /></TargetOSes></Product></Bundle>",
                SupportAssistConstants.SupportAssistAgentCabVersion, server.Url, hash));
            SupportAssistAgentConfiguration configuration;

            Assert.True(container.Resolve<IAutoUpdate>().TriggerAutoUpdate("3.5.0.0", "true", EProjectType.SRC_1_0, out configuration));

            // The ".ran" file beside SupportAssistAgent.exe shows the agent was saved under that
            // name in the download folder and started there.
            WaitFor(Path.Combine(downloadFolder, "SupportAssistAgent.exe.ran"));
        }

        [Fact]
        public void PatchIsDownloadedThenInstalled()
        {
            PublishCatalog(ProductBundle(PublishAgent()));
            IAutoUpdate autoUpdate = container.Resolve<IAutoUpdate>();
            SupportAssistAgentConfiguration configuration;
            AntiVirusHashDb baseDb, updateDb;

            // "100" and "200" are the current base and update database versions; the empty HashDB
            // offers nothing newer.
            Assert.True(autoUpdate.TriggerMSPDownload("3.5.0.0", "true", EProjectType.SRC_1_0, out configuration, out baseDb, out updateDb, "100", "200"));
            Assert.True(File.Exists(Path.Combine(downloadFolder, "Agent.exe")));
            // Downloading alone must not install; the install waits for TriggerMSPInstall.
            Assert.False(File.Exists(installed));

            Assert.True(autoUpdate.TriggerMSPInstall("true", EProjectType.SRC_1_0));
            WaitFor(installed);
        }

        [Fact]
        public void HashDatabasesLandInTheirFolders()
        {
            string baseHash = PublishCab("base.cab", Signer.ProductSigner, "base.db", "base");
            string updateHash = PublishCab("update.cab", Signer.ProductSigner, "update.db", "update");
            // Published under its own name and reached only through the URL passed to
            // UpdateHashDb.
            PublishCatalog("<Bundle />", string.Format("<HashDB CatalogVersion='1' BaseLocation='{0}/'><BaseHashDBProduct><Product ID='B' Version='200' DownloadPathURL='base.cab' DownloadFilehash='{1}' />" +
                "</BaseHashDBProduct><UpdateHashDBProduct><Product ID='U' Version='300' DownloadPathURL='update.cab' DownloadFilehash='{2}' /></UpdateHashDBProduct></HashDB>", server.Url, baseHash, updateHash),
                name: "hashdb-catalog.cab");
            AntiVirusHashDb baseDb, updateDb;
            SupportAssistAgentConfiguration configuration;

            // The catalog comes from the given url instead of the configured server location.
            Assert.True(container.Resolve<IAutoUpdate>().UpdateHashDb("100", "250", out baseDb, out updateDb, out configuration, server.Url + "/hashdb-catalog.cab"));

            // Base 200 exceeds 100 and update 300 exceeds 250, so both databases are taken.
            Assert.Equal(new[] { "200", "300" }, new[] { baseDb.Version, updateDb.Version });
            Assert.Equal(new[] { EHashEbType.BaseHashDb, EHashEbType.UpdateHashDb }, new[] { baseDb.DbType, updateDb.DbType });
            Assert.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), baseDb.Path);
            Assert.Equal(baseHash, Hash(Path.Combine(baseDb.Path, "base.cab")));
            Assert.Equal(updateHash, Hash(Path.Combine(updateDb.Path, "update.cab")));
            Directory.Delete(baseDb.Path, true);
        }
        [Fact]
        public void DriverModelCsvReplacesTheOldOne()
        {
            PublishCab("SupportAssistAgentDriverModel.cab", Signer.ProductSigner, "models-2.csv", "Model,Driver");
            Directory.CreateDirectory(ApplicationConstant.CsvLogFilePath);
            File.WriteAllText(Path.Combine(ApplicationConstant.CsvLogFilePath, "models-1.csv"), "old");

            bool extracted = container.Resolve<IAutoUpdate>().DownloadExtractDriverModelCabFile();
            string[] csvFiles = Directory.GetFiles(ApplicationConstant.CsvLogFilePath).Select(Path.GetFileName).ToArray();
            string csv = File.ReadAllText(Path.Combine(ApplicationConstant.CsvLogFilePath, "models-2.csv"));
            // The folder is removed before asserting so a failure still leaves no files behind.
            Directory.Delete(ApplicationConstant.CsvLogFilePath, true);

            Assert.True(extracted);
            Assert.Equal(new[] { "models-2.csv" }, csvFiles);
            Assert.Equal("Model,Driver", csv);
        }

        [Fact]
        public void FeatureFlagsComeFromThePeriodicConfiguration()
        {
            PublishCatalog("<Bundle />");
            IAutoUpdate autoUpdate = container.Resolve<IAutoUpdate>();

            Assert.False(autoUpdate.IsSREEnabled("3.5.2.0"));
            Assert.True(autoUpdate.IsSREEnabled("3.6.0.0"));
            Assert.True(autoUpdate.IsBradburyEnabled());
        }

        [Fact]
        public void PremiumPlusComesFromTheCommonConfiguration()
        {
            PublishCatalog("<Bundle />");
            ISupportAssistInstallerPackage package = container.Resolve<ISupportAssistInstallerPackage>();
            bool enabled;
            string url;

            // The && chain runs the steps in the order the package needs them and stops at the
            // first that fails, so the premium settings are read only from a decompressed catalog.
            Assert.True(package.CreateTemporaryDownloadDirectory() && package.DownloadCatalogFile() && package.ValidateCatalogFileCertificate() && package.DeCompressCatalogFile());
            package.IsPremiumPlusEnabled(out enabled, out url);

            Assert.True(enabled);
            Assert.Equal("https://upgrade.example/", url);
        }

        [Fact]
        public void PeriodicUpdateCabIsDownloadedAndChecked()
        {
            // The periodic cab is served as "AutoUpdate" with no extension and holds only the
            // periodic configuration.
            PublishCab("AutoUpdate", Signer.ProductSigner, "SupportAssistAgentConfiguration.xml", Configuration);
            ISupportAssistInstallerPackage package = container.Resolve<ISupportAssistInstallerPackage>();

            Assert.True(package.CreateTemporaryDownloadDirectory());
            Assert.True(package.DownloadPeriodicUpdateFiles());
            Assert.True(package.ValidatePeriodicUpdateFileCertificate());
        }

        [Fact]
        public void CleanUpRemovesTheStaleFilesThenTheFolder()
        {
            string[] stale = { SR_Constants.TempCompressedSAInstallerCabFileName, SR_Constants.TempSARegistryPatchCabFileName, SR_Constants.TempForceUpdateCabFileName,
                "SupportAssistAgentCatalog.xml", "SupportAssistAgentHashDbCatalog.xml", SR_Constants.CompressedSRE };
            // kept.txt is not one of the stale names, so it must survive the cleanup.
            foreach (string file in stale.Concat(new[] { "kept.txt" }))
            {
                File.WriteAllText(Path.Combine(downloadFolder, file), file);
            }

            // The cleanup is reached through the concrete AutoUpdate type.
            Assert.True(((AutoUpdate)container.Resolve<IAutoUpdate>()).DeleteExistingFileBeforeUpdate());
            Assert.Equal(new[] { "kept.txt" }, Directory.GetFiles(downloadFolder).Select(Path.GetFileName).ToArray());

            container.Resolve<ISupportAssistInstallerPackage>().DeleteTemporaryDownloadFolder();
            Assert.False(Directory.Exists(downloadFolder));
        }

        [Fact]
        public void MissingCatalogCabMeansNoUpgrade()
        {
            SupportAssistAgentConfiguration configuration;

            Assert.False(container.Resolve<IAutoUpdate>().TriggerAutoUpdate("3.5.0.0", "true", EProjectType.SRC_1_0, out configuration));
        }

        [Fact]
        public void PackageWhoseHashDiffersFromTheCatalogIsNotInstalled()
        {
            PublishAgent();
            PublishCatalog(ProductBundle(new string('0', 64)));

            Assert.False(container.Resolve<IAutoUpdate>().TriggerAutoUpdate("3.5.0.0", "true", EProjectType.SRC_1_0));
            // Gives any wrongly started install time to write its file before absence is checked.
            Thread.Sleep(500);
            Assert.False(File.Exists(installed));
        }

        [Fact]
        public void UnsignedCatalogOrPackageMeansNoUpgradeAndNothingRuns()
        {
            IAutoUpdate autoUpdate = container.Resolve<IAutoUpdate>();
            SupportAssistAgentConfiguration configuration;
            AntiVirusHashDb baseDb, updateDb;

            // First an unsigned catalog offering a signed package, then a signed catalog offering
            // an unsigned package with its right hash.
            foreach (bool catalogSigned in new[] { false, true })
            {
                // The first pass serves an unsigned catalog with a signed agent, the second a
                // signed catalog with an unsigned agent whose hash is right.
                PublishCatalog(ProductBundle(PublishAgent(!catalogSigned)), signer: catalogSigned ? Signer.ProductSigner : null);

                Assert.False(autoUpdate.TriggerAutoUpdate("3.5.0.0", "true", EProjectType.SRC_1_0, out configuration));
                Assert.False(autoUpdate.TriggerMSPDownload("3.5.0.0", "true", EProjectType.SRC_1_0, out configuration, out baseDb, out updateDb, "100", "200"));
            }
            Thread.Sleep(500);
            Assert.False(File.Exists(installed));
        }

        [Fact]
        public void CatalogSignedByAnotherSubjectIsRefused()
        {
            // The catalog is validly signed, but with the certificate of another subject.
            PublishCatalog(ProductBundle(PublishAgent()), signer: Signer.OtherSigner);

            Assert.False(container.Resolve<IAutoUpdate>().CheckForHigherVersion("3.5.0.0", EProjectType.SRC_1_0));
        }
    }
}
