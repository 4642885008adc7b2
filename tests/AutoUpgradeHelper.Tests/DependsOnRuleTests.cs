/*
 * Runs catalogs whose products carry DependsOn rule groups through the resolved installer package
 * and checks which product it picks for an installed 3.1.0.0. The constructor writes WMI data into
 * a repository XML, points WMI_REPOSITORY at it and serves one small exe per product ID.
 * ChosenProduct then writes a catalog straight into the download folder, asks whether a newer
 * version applies, downloads it and reads the chosen ID back from the single exe name. Dispose
 * clears the environment variable and the registry tree that the registry-based test writes.
 */
using AutoUpdateExample;
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Torritix.Services.SupportAssist.AutoUpgradeHelper;
using Torritix.Services.SupportAssist.DomainModel;
using Unity;
using Xunit;

namespace AutoUpgradeHelper.Tests
{
    /// <summary>
    /// The catalogs' DependsOn rules, answered by the WMI stand-in and the registry.
    /// </summary>
    public class DependsOnRuleTests : IDisposable
    {
        private const string MarvellKey = @"SOFTWARE\Modular Enterprise Backup\config";
        /// <summary>
        /// Passes against "XPS 13 9310" and "Microsoft Windows 11" only if Include matching ignores
        /// case; the Where clause selects the OS record whose Version is 10.0.
        /// </summary>
        private const string PassingGroup = "<Categories><Category Property='Model' Class='Win32_ComputerSystem'><Include>^xps</Include></Category><Category Property='Caption' Class='Win32_OperatingSystem' Where=\"Version = '10.0'\"><Include>windows</Include></Category></Categories>";
        private const string FailingGroup = "<Categories><Category Property='Model' Class='Win32_ComputerSystem'><Include>latitude</Include></Category></Categories>";
        /// <summary>
        /// Includes any model, then excludes it again because the model contains XPS.
        /// </summary>
        private const string ExcludedGroup = "<Categories><Category Property='Model' Class='Win32_ComputerSystem'><Include>.*</Include><Exclude>XPS</Exclude></Category></Categories>";
        /// <summary>
        /// The only driver record has DriverVersion 1.0, which fails ^2\. on its own.
        /// </summary>
        private const string MarvellGroup = "<Categories><Category Property='DriverVersion' Class='Win32_PnPSignedDriver' Where=\"DeviceID like '%_x64_%'\"><Include>^2\\.</Include></Category></Categories>";

        private readonly UpdateServer server = new UpdateServer();
        private readonly string downloadFolder = TestFolder.New();
        private readonly ISupportAssistInstallerPackage package;

        public DependsOnRuleTests()
        {
            string repository = Path.Combine(server.Folder, "repository.xml");
            // Each element names a WMI class, and its attributes are the properties the Category
            // rules query.
            File.WriteAllText(repository, "<WMI><Win32_ComputerSystem Model='XPS 13 9310' /><Win32_OperatingSystem Caption='Microsoft Windows 11' Version='10.0' />" +
                "<Win32_PnPSignedDriver DeviceID='PCI_x64_1' DriverVersion='1.0' /></WMI>");
            Environment.SetEnvironmentVariable("WMI_REPOSITORY", repository);
            foreach (string product in new[] { "A", "B", "C", "D" })
            {
                // Each exe's content is its own ID, so a download of the wrong product still
                // yields a distinct file.
                File.WriteAllText(Path.Combine(server.Folder, product + ".exe"), product);
            }
            package = Program.CreateContainer(server.Url, downloadFolder).Resolve<ISupportAssistInstallerPackage>();
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("WMI_REPOSITORY", null);
            // The false argument lets tests that never created the key dispose without an
            // exception.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Modular Enterprise Backup", false);
            server.Dispose();
        }

        private static string Product(string id, string minorVersion, params string[] groups)
        {
            return string.Format("<Product ID='{0}' DisplayName='{0}' DownloadPathURL='{0}.exe'><Version MajorVersion='3' MinorVersion='{1}' BuildNumber='0' Revision='0' />{2}</Product>",
                id, minorVersion, groups.Length == 0 ? string.Empty : "<DependsOn>" + string.Concat(groups) + "</DependsOn>");
        }

        /// <summary>
        /// The product that the rules choose for installed version 3.1.0.0, as the download shows it.
        /// </summary>
        private string ChosenProduct(EProjectType projectType, params string[] products)
        {
            // SRC_2_0 reads the commercial list and every other project type the consumer list, so
            // both theories exercise their own list.
            string list = projectType == EProjectType.SRC_2_0 ? "CommercialProducts" : "ConsumerProducts";
            File.WriteAllText(Path.Combine(downloadFolder, "SupportAssistAgentCatalog.xml"), string.Format("<TorritixSoftware><Bundle CatalogVersion='2.0' BaseLocation='{0}/'><{1}>{2}</{1}></Bundle></TorritixSoftware>",
                server.Url, list, string.Concat(products)));
            if (!package.CheckHigherVersionOfSupportAssistAgentAvailable("3.1.0.0", projectType))
            {
                return null;
            }

            Assert.True(package.DownloadSupportAssistAgent(projectType));
            // Single throws if the download left no exe or more than one, so the name identifies
            // exactly one chosen product.
            return Path.GetFileNameWithoutExtension(Directory.GetFiles(downloadFolder, "*.exe").Single());
        }

        [Theory]
        [InlineData(EProjectType.SRC_1_0)]
        [InlineData(EProjectType.SRC_2_0)]
        public void FirstNewerProductWithAPassingGroupIsChosen(EProjectType projectType)
        {
            // A is not newer, B is excluded, C fails its first group and passes its second.
            Assert.Equal("C", ChosenProduct(projectType, Product("A", "1", PassingGroup), Product("B", "2", ExcludedGroup), Product("C", "3", FailingGroup, PassingGroup), Product("D", "4", PassingGroup)));
        }

        [Theory]
        [InlineData(EProjectType.SRC_1_0)]
        [InlineData(EProjectType.SRC_2_0)]
        public void NoProductIsChosenWhenEveryGroupFails(EProjectType projectType)
        {
            Assert.Null(ChosenProduct(projectType, Product("B", "2", ExcludedGroup), Product("C", "3", FailingGroup)));
        }

        [Theory]
        [InlineData(EProjectType.SRC_1_0)]
        [InlineData(EProjectType.SRC_2_0)]
        public void MarvellRuleReadsTheRegistry(EProjectType projectType)
        {
            // With only the WMI driver version 1.0 to match, no product is chosen.
            Assert.Null(ChosenProduct(projectType, Product("B", "2", MarvellGroup)));

            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(MarvellKey))
            {
                key.SetValue("DriverVersion", "2.5");
            }

            // The same catalog now chooses B, so this rule's DriverVersion comes from the registry
            // value 2.5.
            Assert.Equal("B", ChosenProduct(projectType, Product("B", "2", MarvellGroup)));
        }

        [Fact]
        public void HashDbChecksApplyTheirRules()
        {
            File.WriteAllText(Path.Combine(downloadFolder, "SupportAssistAgentHashDbCatalog.xml"), "<HashDB><BaseHashDBProduct>" +
                "<Product ID='B1' Version='150'><DependsOn>" + PassingGroup + "</DependsOn></Product></BaseHashDBProduct><UpdateHashDBProduct>" +
                "<Product ID='U1' Version='250'><DependsOn>" + ExcludedGroup + "</DependsOn></Product></UpdateHashDBProduct></HashDB>");

            // Base 150 exceeds 100 and its group passes, so true.
            Assert.True(package.CheckHigherVersionOfBaseHashDbIsAvailable("100"));
            // Update 250 exceeds 200, yet its excluded group rejects it, so false.
            Assert.False(package.CheckHigherVersionOfUpdateHashDbIsAvailable("200"));
        }
    }
}
