/*
 * Generates RSA key pairs as XML strings and encrypts or decrypts with them, offering string and
 * byte overloads that funnel into two byte-array methods. Overloads without a type argument pass
 * DefaultCryptogramType along. String encryption turns text into bytes, encrypts them, then
 * Base64-encodes the result through ConvertHelper, and string decryption undoes those steps in
 * reverse order. Each core call builds a fresh RSACryptoServiceProvider, loads the key from XML,
 * does one operation and disposes the provider, so no key state lives between calls.
 */
using System;
using System.Security.Cryptography;

using Curtain.Helpers;

namespace Curtain.Systems.Cryptography
{
    /// <summary>
    /// 非对称加密工具类
    /// </summary>
    /// <remarks>
    /// Using System.Security.Cryptography;
    /// </remarks>
    public static class AsymmetricCryptogram
    {
        #region ==字段==

        /// <summary>
        /// 默认算法
        /// </summary>
        public static AsymmetricCryptogramType DefaultCryptogramType { get; set; }

        #endregion

        #region ==方法==

        #region ==获取私钥和公钥==

        /// <summary>
        /// 获取私钥和公钥（使用 DefaultCryptogramType）
        /// </summary>
        public static string[] GetKeys()
        {
            return GetKeys(DefaultCryptogramType);
        }

        /// <summary>
        /// 获取私钥和公钥
        /// </summary>
        public static string[] GetKeys(AsymmetricCryptogramType type)
        {
            // Index 0 receives the private key and index 1 the public key, matching the out
            // parameter order of the four-argument overload.
            string[] key = new string[2];
            GetKeys(type, out key[0], out key[1]);
            return key;
        }

        /// <summary>
        /// 获取私钥和公钥（使用 DefaultCryptogramType）
        /// </summary>
        public static void GetKeys(out string privateKey, out string publicKey)
        {
            GetKeys(DefaultCryptogramType, out privateKey, out publicKey);
        }

        /// <summary>
        /// 获取私钥和公钥
        /// </summary>
        public static void GetKeys(AsymmetricCryptogramType type, out string privateKey, out string publicKey)
        {
            AsymmetricAlgorithm provider = null;

            try
            {
                // A new provider with no imported key generates a fresh random pair when it is
                // first exported, so each call returns a different pair.
                provider = new RSACryptoServiceProvider();

                // Passing true exports the private parameters as well, so privateKey holds the
                // full pair and can decrypt, while false exports only the modulus and exponent for
                // encrypting.
                privateKey = provider.ToXmlString(true);
                publicKey = provider.ToXmlString(false);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The null check covers a constructor failure, where provider was never assigned.
                provider?.Dispose();
            }
        }

        #endregion

        #region ==加密==

        /// <summary>
        /// 按照默认算法计算非对称加密
        /// </summary>
        /// <param name="value">加密内容</param>
        /// <param name="key">公钥</param>
        /// <returns>密文</returns>
        public static string Encrypt(string value, string key)
        {
            return Encrypt(value, key, DefaultCryptogramType);
        }

        /// <summary>
        /// 计算非对称加密
        /// </summary>
        /// <param name="value">加密内容</param>
        /// <param name="publicKey">公钥</param>
        /// <param name="type">非对称加密方式</param>
        /// <returns>密文</returns>
        public static string Encrypt(string value, string publicKey, AsymmetricCryptogramType type)
        {
            // Both ends of this pipeline go through ConvertHelper, so Decrypt must use the
            // matching ToBytesFromBase64 and ToString to recover the original text.
            return ConvertHelper.ToBase64(Encrypt(ConvertHelper.ToBytes(value), publicKey, type));
        }

        /// <summary>
        /// 按照默认算法计算非对称加密
        /// </summary>
        /// <param name="data">加密数据</param>
        /// <param name="publicKey">公钥</param>
        /// <returns>密文</returns>
        public static byte[] Encrypt(byte[] data, string publicKey)
        {
            return Encrypt(data, publicKey, DefaultCryptogramType);
        }

        /// <summary>
        /// 计算 非对称加密
        /// </summary>
        /// <param name="data">加密数据</param>
        /// <param name="publicKey">公钥</param>
        /// <param name="type">非对称加密方式</param>
        /// <returns>密文</returns>
        public static byte[] Encrypt(byte[] data, string publicKey, AsymmetricCryptogramType type)
        {
            AsymmetricAlgorithm provider = null;
            byte[] result = null;

            try
            {
                using (RSACryptoServiceProvider tempProvider = new RSACryptoServiceProvider())
                {
                    provider = tempProvider;

                    // The public key XML from GetKeys is enough here, and a private key XML also
                    // works because it contains the public parameters.
                    tempProvider.FromXmlString(publicKey);
                    // The false flag selects PKCS#1 v1.5 padding instead of OAEP, which limits
                    // each call to the key's modulus length in bytes minus 11; longer data throws
                    // a CryptographicException.
                    result = tempProvider.Encrypt(data, false);
                }

                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                provider?.Dispose();
            }
        }

        #endregion

        #region ==解密==

        /// <summary>
        /// 使用默认算法进行非对称解密
        /// </summary>
        /// <param name="value">密文</param>
        /// <param name="privateKey">私钥</param>
        /// <returns>明文</returns>
        public static string Decrypt(string value, string privateKey)
        {
            return Decrypt(value, privateKey, DefaultCryptogramType);
        }

        /// <summary>
        /// 按照指定算法进行非对称解密
        /// </summary>
        /// <param name="value">密文</param>
        /// <param name="privateKey">私钥</param>
        /// <param name="type">加密方式</param>
        /// <returns>明文</returns>
        public static string Decrypt(string value, string privateKey, AsymmetricCryptogramType type)
        {
            // The string is decoded from Base64 before decryption, mirroring the output of the
            // string Encrypt overload.
            return ConvertHelper.ToString(Decrypt(ConvertHelper.ToBytesFromBase64(value), privateKey, type));
        }

        /// <summary>
        /// 使用默认算法进行非对称解密
        /// </summary>
        /// <param name="data">加密数据</param>
        /// <param name="privateKey">私钥</param>
        /// <returns>明文</returns>
        public static byte[] Decrypt(byte[] data, string privateKey)
        {
            return Decrypt(data, privateKey, DefaultCryptogramType);
        }

        /// <summary>
        /// 按照指定算法进行非对称解密
        /// </summary>
        /// <param name="data">加密数据</param>
        /// <param name="privateKey">私钥</param>
        /// <param name="type">加密方式</param>
        /// <returns>明文</returns>
        public static byte[] Decrypt(byte[] data, string privateKey, AsymmetricCryptogramType type)
        {
            AsymmetricAlgorithm provider = null;
            byte[] result = null;

            try
            {
                using (RSACryptoServiceProvider tempProvider = new RSACryptoServiceProvider())
                {
                    provider = tempProvider;

                    // This must be the XML exported with private parameters, because a public-only
                    // key cannot decrypt and the call throws.
                    tempProvider.FromXmlString(privateKey);
                    // The padding flag false must match the one used in Encrypt, or the data fails
                    // to decrypt.
                    result = tempProvider.Decrypt(data, false);
                }

                return result;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                provider?.Dispose();
            }
        }
        #endregion
        #endregion
    }
}
