/*
 * Checks the configuration reader-writer resolved from the program's container. The tests cover a
 * write-then-read round trip, reading the out-of-plan and feature settings files, null for missing
 * files, an empty object for malformed XML, and recovery from a lock whose holder ended. Each test
 * gets its own folder.
 */
using AutoUpdateExample;
using System;
using System.IO;
using System.Threading;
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

            // Write stores the file under AutoUpdate.ConfigurationFileName in the given folder,
            // and Read deserializes it back.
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

            // These two readers look for SupportAssistOutofPlanConfiguration.xml and
            // SupportAssistFeatureSettings.xml in the folder.
            Assert.NotNull(readerWriter.ReadOOPConfiguration(folder));
            Assert.NotNull(readerWriter.ReadFeatureSettings(folder));
        }

        [Fact]
        public void MissingFilesGiveNull()
        {
            // A missing file gives null from each reader, not an exception.
            Assert.Null(readerWriter.Read(folder));
            Assert.Null(readerWriter.ReadOOPConfiguration(folder));
            Assert.Null(readerWriter.ReadFeatureSettings(folder));
        }

        [Fact]
        public void MalformedAgentConfigurationGivesTheEmptyConfiguration()
        {
            // The root element is left unclosed. Unlike a missing file, this gives a non-null
            // configuration with no PeriodicConfiguration.
            File.WriteAllText(Path.Combine(folder, AutoUpdate.ConfigurationFileName), "<SupportAssistAgentConfiguration>");

            SupportAssistAgentConfiguration read = readerWriter.Read(folder);

            Assert.NotNull(read);
            Assert.Null(read.PeriodicConfiguration);
        }

        [Fact]
        public void LockLeftByAnEndedOwnerIsTakenOverThenReleased()
        {
            File.WriteAllText(Path.Combine(folder, "SupportAssistOutofPlanConfiguration.xml"), "<SupportAssistOutofPlanConfiguration />");
            File.WriteAllText(Path.Combine(folder, "SupportAssistFeatureSettings.xml"), "<SupportAssistFeatureSettings />");

            // The lock is abandoned before each call. Each later AbandonLock returning true shows
            // that the call took over the abandoned lock and released it when done; otherwise the
            // next wait would fail.
            Assert.True(AbandonLock());
            readerWriter.Write(new SupportAssistAgentConfiguration { PeriodicConfiguration = new SupportAssistAgentConfigurationPeriodicConfiguration { IsBradburyEnabled = true } }, folder);
            Assert.True(AbandonLock());
            Assert.True(readerWriter.Read(folder).PeriodicConfiguration.IsBradburyEnabled);
            Assert.True(AbandonLock());
            Assert.NotNull(readerWriter.ReadOOPConfiguration(folder));
            Assert.True(AbandonLock());
            Assert.NotNull(readerWriter.ReadFeatureSettings(folder));
        }

        /// <summary>
        /// Takes the configuration lock on a thread that ends without releasing it, as a process
        /// that exits while writing would; false when the lock is still held.
        /// </summary>
        private static bool AbandonLock()
        {
            bool taken = false;
            // The named mutex is shared across processes. WaitOne takes it, and the thread ends
            // without ReleaseMutex, which leaves it abandoned.
            Thread owner = new Thread(() => taken = new Mutex(false, "Torritix_SupportAssistAgent_ConfigurationLock").WaitOne(TimeSpan.FromSeconds(1)));
            owner.Start();
            // Join makes sure taken is read only after the thread has set it.
            owner.Join();
            return taken;
        }
    }
}
