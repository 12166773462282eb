/*
 * Lists symmetric cipher choices, implicitly numbered zero through three in order.
 */
namespace Curtain.Systems.Cryptography
{
    public enum SymmetricCryptogramType
    {
        Rijndael,

        Aes,

        DES,

        TripleDES
    }
}
