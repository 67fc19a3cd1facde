/*
 * Encrypts and decrypts strings with RijndaelManaged in CBC mode with PKCS7 padding, a 256-bit key
 * and a 256-bit block. Encrypt turns UTF-8 text into Base64 ciphertext, Decrypt reverses it, and
 * GenerateKeyIV makes a new random key and IV as Base64 strings. Key and IV travel as Base64 and
 * must decode to 32 bytes each. Decrypt must be given the same pair that Encrypt used.
 */
using System;
using System.IO;   // MemoryStream
using System.Security.Cryptography; // RijndaelManaged
using System.Text;
namespace Beldera.Gameserver
{
    public static class Encryption
    {
        public static string Encrypt(string prm_text_to_encrypt, string prm_key, string prm_iv)
        {
            String sIn = prm_text_to_encrypt;
            String sKey = prm_key;
            String sIV = prm_iv;
            RijndaelManaged aesAlg = null;

            // Create a new instance of the RijndaelManaged class.
            // This generates a new key and initialization vector (IV).
            aesAlg = new RijndaelManaged();
            aesAlg.Padding = PaddingMode.PKCS7;
            aesAlg.Mode = CipherMode.CBC;
            aesAlg.KeySize = 256;
            // A 256-bit block needs a 32-byte IV and makes every ciphertext a multiple of 32
            // bytes. Decrypt and GenerateKeyIV use the same settings, so their outputs fit
            // together.
            aesAlg.BlockSize = 256;

            // Set key and IV
            Byte[] key = Convert.FromBase64String(sKey);
            Byte[] IV = Convert.FromBase64String(sIV);

            // Create an encryptor to perform the stream transform.
            ICryptoTransform encryptor = aesAlg.CreateEncryptor(key, IV);

            MemoryStream memStream = new MemoryStream();
            CryptoStream crptStream = new CryptoStream(memStream, encryptor, CryptoStreamMode.Write);
            byte[] plainBytes = Encoding.UTF8.GetBytes(sIn);
            crptStream.Write(plainBytes, 0, plainBytes.Length);
            // FlushFinalBlock writes the padded last block before ToArray reads the stream.
            // Example: 5 UTF-8 bytes pad to one 32-byte block, which becomes 44 Base64 characters;
            // exactly 32 bytes gain a whole padding block and give 64.
            crptStream.FlushFinalBlock();
            byte[] encBytes = memStream.ToArray();
            return Convert.ToBase64String(encBytes);
        }

        public static string Decrypt(string prm_text_to_decrypt, string prm_key, string prm_iv)
        {
            String sIn = prm_text_to_decrypt;
            String sKey = prm_key;
            String sIV = prm_iv;
            RijndaelManaged aesAlg = null;

            // Create a new instance of the RijndaelManaged class.
            // This generates a new key and initialization vector (IV).
            aesAlg = new RijndaelManaged();
            aesAlg.Padding = PaddingMode.PKCS7;
            aesAlg.Mode = CipherMode.CBC;
            aesAlg.KeySize = 256;
            aesAlg.BlockSize = 256;

            // Set key and IV
            Byte[] key = Convert.FromBase64String(sKey);
            Byte[] IV = Convert.FromBase64String(sIV);

            // Create a decrytor to perform the stream transform.
            ICryptoTransform decryptor = aesAlg.CreateDecryptor(key, IV);
            byte[] encBytes = Convert.FromBase64String(sIn);
            // Padding only adds bytes, so a buffer as long as the ciphertext can hold the
            // plaintext.
            byte[] plain = new byte[encBytes.Length];
            MemoryStream stream = new MemoryStream(encBytes);
            CryptoStream cryptoStreamIn = new CryptoStream(stream, decryptor, CryptoStreamMode.Read);
            // Only the byte count that Read returns is decoded, which drops the unused tail of the
            // buffer.
            int length = cryptoStreamIn.Read(plain, 0, plain.Length);
            return System.Text.Encoding.UTF8.GetString(plain, 0, length);
        }
        public static void GenerateKeyIV(out String key, out String IV)
        {
            RijndaelManaged aesAlg = null;

            // Create a new instance of the RijndaelManaged class.
            // This generates a new key and initialization vector (IV).
            aesAlg = new RijndaelManaged();
            aesAlg.Padding = PaddingMode.PKCS7;
            aesAlg.Mode = CipherMode.CBC;
            aesAlg.KeySize = 256;
            aesAlg.BlockSize = 256;

            // Fills Key and IV with new random values of the 32-byte sizes set above.
            aesAlg.GenerateKey();
            aesAlg.GenerateIV();


            key = Convert.ToBase64String(aesAlg.Key);
            IV = Convert.ToBase64String(aesAlg.IV);

        }
    }
}
