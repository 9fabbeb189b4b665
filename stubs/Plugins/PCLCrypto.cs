// Stand-in for the PCLCrypto package (not served here): the members Helpers/CryptoExtention.cs calls,
// handing the work on to System.Security.Cryptography.
using System;
using System.IO;
using System.Security.Cryptography;

namespace PCLCrypto
{
    public enum HashAlgorithm { Md5, Sha256 }
    public enum SymmetricAlgorithm { AesCbcPkcs7 }
    public enum CryptoStreamMode { Read, Write }

    public static class WinRTCrypto
    {
        public static HashAlgorithms HashAlgorithmProvider { get; } = new HashAlgorithms();
        public static SymmetricAlgorithms SymmetricKeyAlgorithmProvider { get; } = new SymmetricAlgorithms();
        public static Engine CryptographicEngine { get; } = new Engine();
    }

    public class HashAlgorithms
    {
        public Hasher OpenAlgorithm(HashAlgorithm algorithm) => new Hasher(algorithm);
    }

    public class Hasher
    {
        private readonly HashAlgorithm m_Algorithm;
        internal Hasher(HashAlgorithm algorithm) => m_Algorithm = algorithm;

        public byte[] HashData(byte[] data)
        {
            using (var hash = m_Algorithm == HashAlgorithm.Md5 ? (System.Security.Cryptography.HashAlgorithm)MD5.Create() : SHA256.Create())
                return hash.ComputeHash(data);
        }
    }

    public class SymmetricAlgorithms
    {
        /// <summary>
        /// The algorithm argument is ignored here, and every key does AES in CBC mode with PKCS7
        /// padding; PCLCrypto opens the algorithm that the argument names.
        /// </summary>
        public SymmetricKeyProvider OpenAlgorithm(SymmetricAlgorithm algorithm) => new SymmetricKeyProvider();
    }

    public class SymmetricKeyProvider
    {
        public CryptographicKey CreateSymmetricKey(byte[] keyMaterial) => new CryptographicKey(keyMaterial);
    }

    public sealed class CryptographicKey : IDisposable
    {
        internal readonly Aes Aes = Aes.Create();
        internal CryptographicKey(byte[] key)
        {
            Aes.Mode = CipherMode.CBC;
            Aes.Padding = PaddingMode.PKCS7;
            Aes.Key = key;
        }

        public void Dispose() => Aes.Dispose();
    }

    public class Engine
    {
        public ICryptoTransform CreateEncryptor(CryptographicKey key, byte[] iv) => key.Aes.CreateEncryptor(key.Aes.Key, iv);
        public ICryptoTransform CreateDecryptor(CryptographicKey key, byte[] iv) => key.Aes.CreateDecryptor(key.Aes.Key, iv);
    }

    public class CryptoStream : System.Security.Cryptography.CryptoStream
    {
        public CryptoStream(Stream stream, ICryptoTransform transform, CryptoStreamMode mode)
            : base(stream, transform, mode == CryptoStreamMode.Read ? System.Security.Cryptography.CryptoStreamMode.Read : System.Security.Cryptography.CryptoStreamMode.Write)
        {
        }
    }
}
