/*
 * Lists asymmetric cipher choices; RSA is its only member.
 */
namespace Curtain.Systems.Cryptography
{
    public enum AsymmetricCryptogramType
    {
        RSA,
    }
}
