/*
 * Reads a hash database catalog through the reader resolved from the container and checks that
 * versions, nested DependsOn rules, download paths and the catalog's root attributes come back as
 * written.
 */
using AutoUpdateExample;
using System.IO;
using Torritix.Services.SupportAssist.AutoUpgradeHelper;
using Torritix.Services.SupportAssist.DomainModel.Generated;
using Unity;
using Xunit;

namespace AutoUpgradeHelper.Tests
{
    public class HashDbFileReaderTests
    {
        [Fact]
        public void ReadsTheHashDbCatalog()
        {
            string catalogFile = Path.Combine(TestFolder.New(), "SupportAssistAgentHashDbCatalog.xml");
            File.WriteAllText(catalogFile, @"<HashDB CatalogVersion='5' BaseLocation='http://updates.example/db/'>
  <BaseHashDBProduct>
    <Product ID='B' DisplayName='Base' Version='200' DownloadPathURL='base.cab' DownloadFilehash='AA'>
      <DependsOn><Categories><Category Property='Caption' Class='Win32_OperatingSystem'><Include>windows</Include></Category></Categories></DependsOn>
    </Product>
  </BaseHashDBProduct>
  <UpdateHashDBProduct>
    <Product ID='U' DisplayName='Update' Version='201' DownloadPathURL='update.cab' DownloadFilehash='BB' />
  </UpdateHashDBProduct>
</HashDB>");
            // The reader needs neither a server URL nor a download folder, so both are passed as
            // null.
            ISupportAssistAgentHashDbFileReader reader = Program.CreateContainer(null, null).Resolve<ISupportAssistAgentHashDbFileReader>();

            HashDB hashDb = reader.ReadSupportAssistAgentHashDbDetails(catalogFile);

            Assert.Equal("200", hashDb.BaseHashDBProduct[0].Version);
            // First DependsOn group, its first category, its first Include pattern.
            Assert.Equal("windows", hashDb.BaseHashDBProduct[0].DependsOn[0][0].Include[0]);
            Assert.Equal("update.cab", hashDb.UpdateHashDBProduct[0].DownloadPathURL);
            // Version and base location are read from the attributes of the HashDB root element.
            Assert.Equal("5", reader.GetCatalogVersionFromHashDbCatalogFile(catalogFile));
            Assert.Equal("http://updates.example/db/", reader.GetBaseUrlFromHashDbCatalogFile(catalogFile));
        }
    }
}
