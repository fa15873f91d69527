/*
 * Computes MD5, SHA-1 or SHA-256 digests: GetHash hashes a string's UTF-8 bytes through
 * GetHashBytes and writes them as hex, and VerifyHashBytes recomputes a digest with GetHashBytes
 * and compares it with the expected one in fixed time.
 */
using System.Security.Cryptography;
using System.Text;

namespace AntiCheatTools.Utils
{
    public static class Hash
    {
        /// <summary>
        /// Hash of the string's UTF-8 bytes as lower-case hex.
        /// </summary>
        public static string GetHash(string input, HashType hashType)
        {
            byte[] hashBytes = GetHashBytes(Encoding.UTF8.GetBytes(input), hashType);
            StringBuilder hex = new StringBuilder(hashBytes.Length * 2);
            foreach (byte b in hashBytes)
                hex.Append(b.ToString("x2"));
            return hex.ToString();
        }

        public static byte[] GetHashBytes(byte[] input, HashType hashType)
        {
            switch (hashType)
            {
                case HashType.SHA1:
                    return SHA1.HashData(input);
                case HashType.SHA256:
                    return SHA256.HashData(input);
                default:
                    // Reached for MD5 and for any other value cast to HashType.
                    return MD5.HashData(input);
            }
        }

        /// <summary>
        /// True when hash is the hash of data.
        /// </summary>
        public static bool VerifyHashBytes(byte[] data, byte[] hash, HashType hashType)
        {
            if (data == null || hash == null)
                return false;
            byte[] dataHash = GetHashBytes(data, hashType);
            return CryptographicOperations.FixedTimeEquals(dataHash, hash);
        }
    }
}
