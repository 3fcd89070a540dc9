using System.Linq;
using System.Security.Cryptography;

namespace Encore.Encryption
{
    public enum EncryptionAlgorithm
    {
        TripleDes
    }

    public class Encryptor
    {
        public Encryptor(EncryptionAlgorithm algorithm)
        {
            // triple DES is the only algorithm
        }

        public byte[] IV { get; set; }

        public byte[] Encrypt(byte[] bytesData, byte[] bytesKey)
        {
            // an 8-byte key is one DES key: keying option 3 uses it three times
            var key = bytesKey.Length == 8 ? bytesKey.Concat(bytesKey).Concat(bytesKey).ToArray() : bytesKey;

            using (var tripleDes = TripleDES.Create())
            using (var transform = tripleDes.CreateEncryptor(key, IV))
            {
                return transform.TransformFinalBlock(bytesData, 0, bytesData.Length);
            }
        }
    }
}
