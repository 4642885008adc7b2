/*
 * Checks each getter of the catalog reader against one catalog held in a string, and checks that a
 * missing file throws. Each getter takes the file path and reads the file itself. The reader is
 * resolved from the program's container with null arguments, so it needs no folder.
 */
using AutoUpdateExample;
using System;
using System.IO;
using Torritix.Services.SupportAssist.AutoUpgradeHelper;
using Torritix.Services.SupportAssist.DomainModel.Generated;
using Unity;
using Xunit;

namespace AutoUpgradeHelper.Tests
{
    public class CatalogFileReaderTests
    {
        /// <summary>
        /// The doubled quotes in this verbatim string give Where a double-quoted attribute whose
        /// value contains single quotes. The commercial product has no DependsOn element on
        /// purpose, which tests the null case.
        /// </summary>
        private const string Catalog = @"<TorritixSoftware>
  <Bundle CatalogVersion='2.0' BaseLocation='http://updates.example/agent/'>
    <Product>
      <Version MajorVersion='3' MinorVersion='6' BuildNumber='1' Revision='7' />
      <TargetOSes>
        <TargetOS DownloadPathURL='x86/Agent.exe' DownloadFilehash='AA' />
        <TargetOS DownloadPathURL='x64/Agent.exe' DownloadFilehash='BB' />
      </TargetOSes>
    </Product>
    <ConsumerProducts>
      <Product ID='C1' DisplayName='Consumer' DownloadPathURL='Consumer.exe' DownloadFilehash='CC'>
        <Version MajorVersion='3' MinorVersion='6' BuildNumber='0' Revision='0' />
        <DependsOn>
          <Categories>
            <Category Property='Model' Class='Win32_ComputerSystem'><Include>xps</Include><Exclude>old</Exclude></Category>
            <Category Property='Caption' Class='Win32_OperatingSystem'><Include>windows</Include></Category>
          </Categories>
          <Categories>
            <Category Property='Vendor' Class='Win32_BIOS' Where=""Name = 'A'""><Include>.*</Include></Category>
          </Categories>
        </DependsOn>
      </Product>
    </ConsumerProducts>
    <CommercialProducts>
      <Product ID='B1' DisplayName='Commercial' DownloadPathURL='Commercial.exe' DownloadFilehash='DD' Command='msiexec' InstallParams='/i' InstallParams2='/qn'>
        <Version MajorVersion='4' MinorVersion='0' BuildNumber='0' Revision='1' />
      </Product>
    </CommercialProducts>
  </Bundle>
</TorritixSoftware>";

        private readonly string catalogFile = Path.Combine(TestFolder.New(), "SupportAssistAgentCatalog.xml");
        private readonly ISupportAssistAgentCatalogFileReader reader = Program.CreateContainer(null, null).Resolve<ISupportAssistAgentCatalogFileReader>();

        [Fact]
        public void ReadsEveryValueOfTheCatalog()
        {
            File.WriteAllText(catalogFile, Catalog);

            TorritixSoftwareBundleProductVersion version = reader.GetVersionOfLatestSupportAssistAgent(catalogFile);
            Assert.Equal("3.6.1.7", string.Join(".", version.MajorVersion, version.MinorVersion, version.BuildNumber, version.Revision));
            string platform = Environment.Is64BitOperatingSystem ? "x64" : "x86";
            // On a 64-bit OS the second TargetOS is chosen, giving BaseLocation plus x64/Agent.exe
            // and hash BB; on a 32-bit OS the first is chosen, giving x86/Agent.exe and AA. The
            // two strings are simply concatenated.
            Assert.Equal("http://updates.example/agent/" + platform + "/Agent.exe", reader.GetLatestsupportAssistAgentDownloadLocation(catalogFile));
            Assert.Equal(Environment.Is64BitOperatingSystem ? "BB" : "AA", reader.GetSupportAssistAgentExeHashFromCatalogFile(catalogFile));
            Assert.Equal("2.0", reader.GetCatalogVersionFromCatalogFile(catalogFile));
            Assert.Equal("http://updates.example/agent/", reader.GetBaseURLFromCatalogFile(catalogFile));

            TorritixSoftwareBundleProduct2 consumer = Assert.Single(reader.GetConsumerProductsDetailFromCatalogFile(catalogFile));
            Assert.Equal("Consumer.exe", consumer.DownloadPathURL);
            Assert.Equal(2, consumer.DependsOn.Length);
            // The first Categories group keeps its document order, Model then Caption; Where is
            // returned without its quotes.
            Assert.Equal(new[] { "Model", "Caption" }, Array.ConvertAll(consumer.DependsOn[0], category => category.Property));
            Assert.Equal("old", consumer.DependsOn[0][0].Exclude[0]);
            Assert.Equal("Name = 'A'", consumer.DependsOn[1][0].Where);

            TorritixSoftwareBundleProduct4 commercial = Assert.Single(reader.GetCommercialProductsDetailFromCatalogFile(catalogFile));
            Assert.Equal("4", commercial.Version.MajorVersion);
            Assert.Equal("msiexec", commercial.Command);
            // A product without a DependsOn element gives null, not an empty array.
            Assert.Null(commercial.DependsOn);
        }

        [Fact]
        public void MissingCatalogThrows()
        {
            // The missing file is not turned into a default value; FileNotFoundException reaches
            // the caller.
            Assert.Throws<FileNotFoundException>(() => reader.GetCatalogVersionFromCatalogFile(catalogFile));
        }
    }
}
