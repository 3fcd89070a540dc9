using Encore.CoreExceptions;
using Encore.Encryption;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

namespace Encore.DeviceDefinitions
{
    /// <summary>
    /// Loads the XML and XSD resources embedded in this assembly under the
    /// "Encore.DeviceDefinitions." prefix. Encrypted results use one fixed TripleDes key and IV in
    /// every method, so a change to them must be made in all four places and in whatever decrypts
    /// the output.
    /// </summary>
    public static class DeviceDefinitions
    {
        public static string GetDeviceDefinition(string deviceName, bool encrypted)
        {
            XmlDocument doc = new XmlDocument();
            // Resource lookup is case-sensitive, so deviceName must match the embedded file name
            // exactly.
            string resource = "Encore.DeviceDefinitions." + deviceName + ".xml";

            // open the specific xml resource for a given therapy device
            // this pretty much assumes the xml file is in the same assembly as a dependency of this class
            using (XmlTextReader reader = new XmlTextReader(typeof(DeviceDefinitions).Assembly.GetManifestResourceStream(resource)))
            {
                doc.Load(reader);
            }
           
            if (encrypted)
            {
                // encrypt the device definition
                var encryptor = new Encryptor(EncryptionAlgorithm.TripleDes);
                byte[] key = { 0, 0, 0, 0, 0, 0, 0, 0 };
                // The consumer must decrypt with this same IV, then decode the bytes as UTF-8 to
                // get the XML back.
                byte[] iv = { 53, 101, 100, 101, 66, 65, 107, 101 };
                encryptor.IV = iv;
                var encryptedBytes = encryptor.Encrypt(Encoding.UTF8.GetBytes(doc.InnerXml.ToString()), key);

                // Base64 lets the ciphertext travel as a string.
                return Convert.ToBase64String(encryptedBytes);
            }
            return doc.InnerXml.ToString();
        }

        public static IDictionary<string, string> GetAllDeviceDefinitions()
        {
            IDictionary<string, string> definitions = new Dictionary<string, string>();
            // One document is reused; each Load replaces the previous resource's content.
            XmlDocument doc = new XmlDocument();
            var keys = typeof(DeviceDefinitions).Assembly.GetManifestResourceNames();

            foreach(string key in keys)
            {
                string keyLower = key.ToLower();

                // The filter matches substrings of the whole lowercased name, so a device whose
                // name contains one of these words is skipped too.
                if(keyLower.Contains(".xml") && !keyLower.Contains("translation") && !keyLower.Contains("modem") && !keyLower.Contains("sdcard") 
                    && !keyLower.Contains("smartcard") && !keyLower.Contains("serialnumber") && !keyLower.Contains("encoding"))
                {
                    // Strips the 25-character "Encore.DeviceDefinitions." prefix and the
                    // 4-character ".xml" suffix. For example, "Encore.DeviceDefinitions.Foo.xml"
                    // has 32 characters, giving "Foo.xml" and then "Foo".
                    string deviceName = key.Substring(25, key.Length - 25).Substring(0, key.Length - 29);

                    // open the specific xml resource for a given therapy device
                    // this pretty much assumes the xml file is in the same assembly as a dependency of this class
                    using (XmlTextReader reader = new XmlTextReader(typeof(DeviceDefinitions).Assembly.GetManifestResourceStream(key)))
                    {
                        doc.Load(reader);
                    }

                    definitions.Add(deviceName, doc.InnerXml.ToString());
                }
            }

            return definitions;
        }

        public static string GetSchema(string schemaName, bool encrypted)
        {
            XmlDocument doc = new XmlDocument();
            string resource;
            // Names are matched exactly and with case. The public name can differ from the file,
            // as "Prescription" maps to TherapyDevice.xsd.
            switch(schemaName)
            {
                case "Prescription":
                    resource = "Encore.DeviceDefinitions.TherapyDevice.xsd";
                    break;
                case "Encoding":
                    resource = "Encore.DeviceDefinitions.EncodingDefinitions.xsd";
                    break;
                case "Translation":
                    resource = "Encore.DeviceDefinitions.Translation.xsd";
                    break;
                case "SerialNumberValidator":
                    resource = "Encore.DeviceDefinitions.SerialNumberValidation.xsd";
                    break;
                default:
                    // Any other name, including null, throws before any resource is read.
                    throw new EncoreException("Invalid schema: " + schemaName);

            }

            // open the specific xsd resource for a given therapy device
            // this pretty much assumes the xsd file is in the same assembly as a dependency of this class
            using (XmlTextReader reader = new XmlTextReader(typeof(DeviceDefinitions).Assembly.GetManifestResourceStream(resource)))
            {
                doc.Load(reader);
            }

            if (encrypted)
            {
                // encrypt the schema
                var encryptor = new Encryptor(EncryptionAlgorithm.TripleDes);
                byte[] key = { 0, 0, 0, 0, 0, 0, 0, 0 };
                byte[] iv = { 53, 101, 100, 101, 66, 65, 107, 101 };
                encryptor.IV = iv;
                var encryptedBytes = encryptor.Encrypt(Encoding.UTF8.GetBytes(doc.InnerXml.ToString()), key);

                return Convert.ToBase64String(encryptedBytes);
            }
            return doc.InnerXml.ToString();
        }

        public static string GetEncoding (string transport, string majorVersion, string minorVersion)
        {
            XmlDocument doc = new XmlDocument();

            string resource = "Encore.DeviceDefinitions."+transport+"-"+majorVersion+"-"+minorVersion+".xml";

            // open the specific xml resource for a given transport and version
            // this pretty much assumes the xml file is in the same assembly as a dependency of this class
            using (XmlTextReader reader = new XmlTextReader(typeof(DeviceDefinitions).Assembly.GetManifestResourceStream(resource)))
            {
                doc.Load(reader);
            }

            // encrypt the encoding definition
            var encryptor = new Encryptor(EncryptionAlgorithm.TripleDes);
            byte[] key = { 0, 0, 0, 0, 0, 0, 0, 0 };
            byte[] iv = { 53, 101, 100, 101, 66, 65, 107, 101 };
            encryptor.IV = iv;
            var encryptedBytes = encryptor.Encrypt(Encoding.UTF8.GetBytes(doc.InnerXml.ToString()), key);

            return Convert.ToBase64String(encryptedBytes);
        }

        public static string GetXMLTranslation()
        {
            XmlDocument doc = new XmlDocument();
            string resource = "Encore.DeviceDefinitions.Translation.xml";

            // open the translation xml resource
            // this pretty much assumes the xml file is in the same assembly as a dependency of this class
            using (XmlTextReader reader = new XmlTextReader(typeof(DeviceDefinitions).Assembly.GetManifestResourceStream(resource)))
            {
                doc.Load(reader);
            }

            // encrypt the translation
            var encryptor = new Encryptor(EncryptionAlgorithm.TripleDes);
            byte[] key = { 0, 0, 0, 0, 0, 0, 0, 0 };
            byte[] iv = { 53, 101, 100, 101, 66, 65, 107, 101 };
            encryptor.IV = iv;
            var encryptedBytes = encryptor.Encrypt(Encoding.UTF8.GetBytes(doc.InnerXml.ToString()), key);

            return Convert.ToBase64String(encryptedBytes);
        }
    }
}
