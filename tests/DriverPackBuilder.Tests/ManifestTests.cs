/*
 * Checks that the manifest XML validates against the generated XSD and holds the expected title
 * and package entries.
 */
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace DriverPackBuilder.Tests
{
    public class ManifestTests
    {
        [Fact]
        public void Manifest_ValidatesAgainstItsSchemaWithOneElementPerSoftPaq()
        {
            using var pack = TestPack.Built();
            // The title holds '&' and '<', so reading it back unchanged shows the XML escaped
            // them.
            pack.Dpb.Name = "R&D <Pack>";

            pack.Dpb.GenerateManifestXmlFile();
            pack.Dpb.GenerateManifestXsdFile();

            var settings = new XmlReaderSettings { ValidationType = ValidationType.Schema };
            // The schema is taken from the XSD the engine generated.
            settings.Schemas.Add(null, pack.InLevel2("HPDriverPackManifest.xsd"));
            var listErrors = new List<string>();
            settings.ValidationEventHandler += (s, e) => listErrors.Add(e.Message);
            using var reader = XmlReader.Create(pack.InLevel2("HPDriverPackManifest.xml"), settings);
            var doc = XDocument.Load(reader);

            Assert.Empty(listErrors);
            Assert.Equal("R&D <Pack>", (string)doc.Descendants("DriverPackTitle").Single());
            // Only the candidate sp100 gets an element; the rejected sp200 does not.
            var softPaq = Assert.Single(doc.Descendants("SoftPaq"));
            Assert.Equal("sp100", (string)softPaq.Element("SoftPaqNumber"));
            // Its two INF paths give two Dir elements.
            Assert.Equal(2, softPaq.Descendants("Dir").Count());
        }
    }
}
