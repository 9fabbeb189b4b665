/*
 * Encrypts and decrypts strings with AES-CBC and PKCS7 padding, carrying the ciphertext as Base64
 * text. The key and IV both come only from the password, as the SHA-256 and MD5 hashes of its
 * UTF-8 bytes, so text encrypted under one password decrypts only under that same password. Any
 * exception in either public method is caught and returned as a null result.
 */
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using PCLCrypto;
using static PCLCrypto.WinRTCrypto;

namespace AlleTia.Tasks.Helpers
{
    public static class CryptoExtention
    {
        /// <summary>
        /// The 16-byte MD5 digest matches the AES block size that a CBC IV needs.
        /// </summary>
        private static byte[] CreateIV(this string password)
        {
            byte[] bytesForIV = UTF8Encoding.UTF8.GetBytes(password);
            var ivHashProvider = HashAlgorithmProvider.OpenAlgorithm(HashAlgorithm.Md5);
            return ivHashProvider.HashData(bytesForIV);
        }

        /// <summary>
        /// The 32-byte SHA-256 digest gives a 256-bit AES key.
        /// </summary>
        private static byte[] CreateKey(this string password)
        {
            byte[] bytesForKey = UTF8Encoding.UTF8.GetBytes(password);
            var keyHashProvider = HashAlgorithmProvider.OpenAlgorithm(HashAlgorithm.Sha256);
            return keyHashProvider.HashData(bytesForKey);
        }

        /// <summary>
        /// An empty data string still encrypts to one padded 16-byte block, which is 24 Base64
        /// characters.
        /// </summary>
        public static async Task<string> Encrypt(this string data, string password)
        {
            try
            {
                var key = password.CreateKey();
                var iv = password.CreateIV();
                var myAlg = WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithm.AesCbcPkcs7);

                using (var symmetricKey = myAlg.CreateSymmetricKey(key))
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        using (var encryptor = WinRTCrypto.CryptographicEngine.CreateEncryptor(symmetricKey, iv))
                        {
                            using (CryptoStream cryptoStream = new CryptoStream(stream, encryptor, CryptoStreamMode.Write))
                            {
                                // The writer and crypto stream are disposed before the buffer is
                                // read, which flushes the text and writes the final padded block;
                                // reading the buffer earlier would cut the ciphertext short.
                                using (StreamWriter writer = new StreamWriter(cryptoStream))
                                    await writer.WriteAsync(data).ConfigureAwait(false);
                            }
                        }
                        return await Task.FromResult(Convert.ToBase64String(stream.ToArray()));
                    }
                }
            }
            catch
            {
                return await Task.FromResult<string>(null);
            }
        }

        /// <summary>
        /// Reverses Encrypt by Base64-decoding the data and reading it through a decrypting stream.
        /// Malformed Base64, or a padding error such as a wrong password often causes, gives null.
        /// </summary>
        public static async Task<string> Decrypt(this string data, string password)
        {
            try
            {
                var key = password.CreateKey();
                var iv = password.CreateIV();
                var myAlg = WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithm.AesCbcPkcs7);

                using (var symmetricKey = myAlg.CreateSymmetricKey(key))
                {
                    byte[] bytDataToDecrypt = Convert.FromBase64String(data);
                    using (MemoryStream stream = new MemoryStream(bytDataToDecrypt))
                    {
                        using (var decryptor = WinRTCrypto.CryptographicEngine.CreateDecryptor(symmetricKey, iv))
                        {
                            using (CryptoStream cryptoStream = new CryptoStream(stream, decryptor, CryptoStreamMode.Read))
                            {
                                using (StreamReader reader = new StreamReader(cryptoStream))
                                    return await reader.ReadToEndAsync().ConfigureAwait(false);
                            }
                        }
                    }
                }
            }
            catch
            {
                return await Task.FromResult<string>(null);
            }
        }

    }
}
