/*
 * Lists hash algorithm choices, numbered from zero in declared order.
 */
namespace Curtain.Systems.Cryptography
{
    public enum HashCryptogramType
    {
        MD5,

        SHA1,

        SHA256,

        SHA384,

        SHA512
    }
}
