/*
 * Names the digest algorithms that Hash.GetHashBytes can compute.
 */
namespace AntiCheatTools.Utils
{
    public enum HashType
    {
        MD5,
        SHA1,
        SHA256
    }
}
