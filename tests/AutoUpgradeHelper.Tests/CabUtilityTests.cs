/*
 * Checks packing the catalog into a cabinet through the IAutoUpdate resolved from the program's
 * own container, and unpacking through CabUtility.Decompress. The cases are a round trip of a
 * generated catalog, the messages for bad inputs, a multi-block cabinet made by another tool, and
 * a signed cabinet. xUnit creates the class once per test, so each test gets fresh folders from
 * TestFolder.New.
 */
using AutoUpdateExample;
using System.IO;
using System.Linq;
using Torritix.Services.SupportAssist.AutoUpgradeHelper;
using Torritix.Services.SupportAssist.CommonUtilities;
using Unity;
using Xunit;

namespace AutoUpgradeHelper.Tests
{
    public class CabUtilityTests
    {
        private readonly string folder = TestFolder.New();
        private readonly IAutoUpdate autoUpdate;

        public CabUtilityTests()
        {
            autoUpdate = Program.CreateContainer(null, folder).Resolve<IAutoUpdate>();
        }

        [Fact]
        public void GeneratedCatalogCabUnpacksToTheCatalog()
        {
            string catalog = Path.Combine(folder, "catalog-source.xml");
            File.WriteAllText(catalog, string.Concat(Enumerable.Range(0, 4000).Select(line => "<Line>" + line + "</Line>\n")));
            string output = TestFolder.New();

            string message = autoUpdate.GenerateCatalogCabFile(catalog, output);

            // The cabinet has a fixed name, and its entry is named SupportAssistAgentCatalog.xml
            // even though the source is catalog-source.xml; the unpacked path relies on that.
            string cab = Path.Combine(output, "SupportAssistAgentCatalogCompressed.cab");
            Assert.Equal(string.Format(ApplicationMessage.CatalogCabFileGenerated, cab), message);
            // Packing leaves no SupportAssistAgentCatalog.xml copy beside the source.
            Assert.False(File.Exists(Path.Combine(folder, "SupportAssistAgentCatalog.xml")));
            string unpacked = TestFolder.New();
            Assert.True(CabUtility.Decompress(cab, unpacked));
            Assert.Equal(File.ReadAllText(catalog), File.ReadAllText(Path.Combine(unpacked, "SupportAssistAgentCatalog.xml")));
        }

        [Fact]
        public void BadInputsAnswerTheirMessages()
        {
            string catalog = Path.Combine(folder, "catalog-source.xml");
            File.WriteAllText(catalog, "<TorritixSoftware />");
            File.WriteAllText(Path.Combine(folder, "SupportAssistAgentCatalogCompressed.cab"), "old");

            // An old cabinet already sits in folder, yet the empty and missing paths still get
            // their own messages, so the input checks run before the check for an existing
            // cabinet.
            Assert.Equal(ApplicationMessage.CatalogFileRequired, autoUpdate.GenerateCatalogCabFile("", folder));
            Assert.Equal(ApplicationMessage.CatalogFileInvalid, autoUpdate.GenerateCatalogCabFile(catalog + ".missing", folder));
            string empty = Path.Combine(folder, "empty.xml");
            File.WriteAllText(empty, "");
            string output = TestFolder.New();
            // An empty file counts as invalid, and no cabinet is written to the fresh output
            // folder.
            Assert.Equal(ApplicationMessage.CatalogFileInvalid, autoUpdate.GenerateCatalogCabFile(empty, output));
            Assert.False(File.Exists(Path.Combine(output, "SupportAssistAgentCatalogCompressed.cab")));
            // With a valid catalog, the existing cabinet is reported by its full path.
            Assert.Equal(string.Format(ApplicationMessage.CatalogCabFileExists, Path.Combine(folder, "SupportAssistAgentCatalogCompressed.cab")), autoUpdate.GenerateCatalogCabFile(catalog, folder));
        }

        [Fact]
        public void UnpacksAnMsZipCabinetOfSeveralBlocksMadeByGcab()
        {
            // The fixture was made by gcab with MSZIP compression over 3000 lines, so several data
            // blocks must be decoded in order to match the text exactly.
            Assert.True(CabUtility.Decompress(Path.Combine(Signer.DataFolder, "gcab-mszip.cab"), folder));

            string expected = string.Concat(Enumerable.Range(1, 3000).Select(line => "catalog line " + line + "\n"));
            Assert.Equal(expected, File.ReadAllText(Path.Combine(folder, "lines.txt")));
        }

        [Fact]
        public void UnpacksASignedCabinetAndRefusesAFileThatIsNoCabinet()
        {
            string source = Path.Combine(folder, "SupportAssistAgentConfiguration.xml");
            File.WriteAllText(source, "<SupportAssistAgentConfiguration />");
            string cab = Path.Combine(folder, "signed.cab");
            CabUtility.Compress(new[] { source }, cab);
            Signer.Sign(cab);
            string unpacked = TestFolder.New();

            Assert.True(CabUtility.Decompress(cab, unpacked));
            Assert.Equal("<SupportAssistAgentConfiguration />", File.ReadAllText(Path.Combine(unpacked, "SupportAssistAgentConfiguration.xml")));
            // A plain XML file is not a cabinet, and Decompress returns false instead of throwing.
            Assert.False(CabUtility.Decompress(source, unpacked));
        }
    }
}
