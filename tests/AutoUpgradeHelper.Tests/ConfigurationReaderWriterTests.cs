using AutoUpdateExample;
using System.IO;
using Torritix.Services.SupportAssist.AutoUpgradeHelper;
using Torritix.Services.SupportAssist.DomainModel.Generated;
using Unity;
using Xunit;

namespace AutoUpgradeHelper.Tests
{
    public class ConfigurationReaderWriterTests
    {
        private readonly string folder = TestFolder.New();
        private readonly IConfigurationReaderWriter readerWriter;

        public ConfigurationReaderWriterTests()
        {
            readerWriter = Program.CreateContainer(null, folder).Resolve<IConfigurationReaderWriter>();
        }

        [Fact]
        public void WriteThenReadGivesTheValuesBack()
        {
            SupportAssistAgentConfiguration configuration = new SupportAssistAgentConfiguration
            {
                PeriodicConfiguration = new SupportAssistAgentConfigurationPeriodicConfiguration { SreExcludeVersions = new[] { "^1\\.2\\." }, IsBradburyEnabled = true }
            };

            readerWriter.Write(configuration, folder);
            SupportAssistAgentConfiguration read = readerWriter.Read(folder);

            Assert.True(File.Exists(Path.Combine(folder, AutoUpdate.ConfigurationFileName)));
            Assert.True(read.PeriodicConfiguration.IsBradburyEnabled);
            Assert.Equal(new[] { "^1\\.2\\." }, read.PeriodicConfiguration.SreExcludeVersions);
        }

        [Fact]
        public void OutOfPlanConfigurationAndFeatureSettingsAreReadFromTheirFiles()
        {
            File.WriteAllText(Path.Combine(folder, "SupportAssistOutofPlanConfiguration.xml"), "<SupportAssistOutofPlanConfiguration />");
            File.WriteAllText(Path.Combine(folder, "SupportAssistFeatureSettings.xml"), "<SupportAssistFeatureSettings />");

            Assert.NotNull(readerWriter.ReadOOPConfiguration(folder));
            Assert.NotNull(readerWriter.ReadFeatureSettings(folder));
        }

        [Fact]
        public void MissingFilesGiveNull()
        {
            Assert.Null(readerWriter.Read(folder));
            Assert.Null(readerWriter.ReadOOPConfiguration(folder));
            Assert.Null(readerWriter.ReadFeatureSettings(folder));
        }

        [Fact]
        public void MalformedAgentConfigurationGivesTheEmptyConfiguration()
        {
            File.WriteAllText(Path.Combine(folder, AutoUpdate.ConfigurationFileName), "<SupportAssistAgentConfiguration>");

            SupportAssistAgentConfiguration read = readerWriter.Read(folder);

            Assert.NotNull(read);
            Assert.Null(read.PeriodicConfiguration);
        }
    }
}
