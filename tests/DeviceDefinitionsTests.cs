/*
 * Tests the DeviceDefinitions lookups by comparing each result with a reference built here. Plain
 * loads a shipped file from the Definitions folder beside the test binaries. Encrypted turns that
 * text into UTF-8, triple-DES-encrypts it with a fixed key and IV, and Base64-encodes it.
 * Encrypted results match only if both sides use the same key, IV, mode and padding.
 */
using Encore.CoreExceptions;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Xunit;

namespace Encore.DeviceDefinitions.Tests
{
    public class DeviceDefinitionsTests
    {
        // the plain XML of a shipped data file, as the library reads it
        private static string Plain(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            // XmlDocument drops formatting whitespace by default, so InnerXml is the re-serialized
            // text rather than the raw file bytes.
            doc.Load(Path.Combine(AppContext.BaseDirectory, "Definitions", fileName));
            return doc.InnerXml;
        }

        // the framework's own triple DES under the callers' key (8 zero bytes, three times) and IV
        private static string Encrypted(string xml)
        {
            byte[] iv = { 53, 101, 100, 101, 66, 65, 107, 101 };
            var bytes = Encoding.UTF8.GetBytes(xml);
            // The defaults are CBC mode with PKCS7 padding, so the output rounds up to the next
            // 8-byte block. For example, 20 UTF-8 bytes become 24, and 16 become 24.
            using (var transform = TripleDES.Create().CreateEncryptor(new byte[24], iv))
            {
                return Convert.ToBase64String(transform.TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        [Fact]
        public void GetDeviceDefinitionReturnsPlainOrEncrypted()
        {
            Assert.Equal(Plain("Cpap.xml"), DeviceDefinitions.GetDeviceDefinition("Cpap", false));
            Assert.Equal(Encrypted(Plain("Cpap.xml")), DeviceDefinitions.GetDeviceDefinition("Cpap", true));
        }

        [Fact]
        public void GetAllDeviceDefinitionsHoldsOnlyDevices()
        {
            var definitions = DeviceDefinitions.GetAllDeviceDefinitions();

            // Sorting the keys removes any dependence on dictionary order. The exact two-name list
            // makes any extra key fail the test.
            Assert.Equal(new[] { "BiLevel", "Cpap" }, definitions.Keys.OrderBy(k => k));
            Assert.Equal(Plain("BiLevel.xml"), definitions["BiLevel"]);
            Assert.Equal(Plain("Cpap.xml"), definitions["Cpap"]);
        }

        [Theory]
        [InlineData("Prescription", "TherapyDevice.xsd")]
        [InlineData("Encoding", "EncodingDefinitions.xsd")]
        [InlineData("Translation", "Translation.xsd")]
        [InlineData("SerialNumberValidator", "SerialNumberValidation.xsd")]
        public void GetSchemaReturnsEachSchema(string schemaName, string fileName)
        {
            Assert.Equal(Plain(fileName), DeviceDefinitions.GetSchema(schemaName, false));
        }

        [Fact]
        public void GetSchemaEncryptsOrRefusesAnUnknownName()
        {
            Assert.Equal(Encrypted(Plain("Translation.xsd")), DeviceDefinitions.GetSchema("Translation", true));

            // An unknown schema name must throw EncoreException with exactly this message.
            var ex = Assert.Throws<EncoreException>(() => DeviceDefinitions.GetSchema("Unknown", false));
            Assert.Equal("Invalid schema: Unknown", ex.Message);
        }

        [Fact]
        public void GetEncodingReturnsTheEncodingEncrypted()
        {
            // The three arguments are expected to select the file named by joining them with
            // hyphens.
            Assert.Equal(Encrypted(Plain("SmartCard-1-0.xml")), DeviceDefinitions.GetEncoding("SmartCard", "1", "0"));
        }

        [Fact]
        public void GetXMLTranslationReturnsTheTranslationEncrypted()
        {
            Assert.Equal(Encrypted(Plain("Translation.xml")), DeviceDefinitions.GetXMLTranslation());
        }
    }
}
