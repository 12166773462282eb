/*
 * Encrypts and decrypts bytes or text with a .NET symmetric algorithm chosen by
 * SymmetricCryptogramType, using DefaultCryptogramType when no type is passed. Every overload
 * funnels into the four-argument Encrypt or Decrypt. These create the algorithm via GetAlgorithm,
 * fit the key and IV to its KeySize and BlockSize through ReSizeBytes and ReLengthBytes, and run
 * one TransformFinalBlock. The text overloads pass the same key bytes as both key and IV; Encrypt
 * returns Base64 and Decrypt expects that Base64 back. Since the fitting is deterministic,
 * decryption reproduces the plaintext only when type and key match those used to encrypt.
 */
using System;
using System.IO;
using System.Security.Cryptography;

using Curtain.Helpers;

namespace Curtain.Systems.Cryptography
{
    /// <summary>
    /// 对称加密工具类
    /// </summary>
    /// <remarks>
    /// Using System.Security.Cryptography;
    /// </remarks>
    public static class SymmetricCryptogram
    {
        #region ==字段==

        /// <summary>
        /// 默认算法
        /// </summary>
        public static SymmetricCryptogramType DefaultCryptogramType { get; set; }

        #endregion

        #region ==方法==

        #region ==加密==

        /// <summary>
        /// 按照默认算法计算对称加密
        /// </summary>
        /// <param name="value">加密内容</param>
        /// <param name="key">加密密钥</param>
        /// <returns>密文</returns>
        public static string Encrypt(string value, string key)
        {
            return Encrypt(value, key, DefaultCryptogramType);
        }

        /// <summary>
        /// 按照指定算法计算对称加密
        /// </summary>
        /// <param name="value">加密内容</param>
        /// <param name="key">加密密钥</param>
        /// <param name="type">加密方式</param>
        /// <returns>密文</returns>
        public static string Encrypt(string value, string key, SymmetricCryptogramType type)
        {
            // Decrypt(string, string, type) must convert the key the same way, or the derived key
            // and IV will differ.
            byte[] bytes = ConvertHelper.ToBytes(value);
            byte[] keys = ConvertHelper.ToBytes(key);
            // The key bytes double as the IV, and the ciphertext bytes are returned as Base64
            // text.
            return ConvertHelper.ToBase64(Encrypt(bytes, keys, keys, type));
        }

        /// <summary>
        /// 按照默认算法计算对称加密
        /// </summary>
        /// <param name="data">加密数据</param>
        /// <param name="key">加密密钥</param>
        /// <returns>密文</returns>
        public static byte[] Encrypt(byte[] data, byte[] key)
        {
            return Encrypt(data, key, DefaultCryptogramType);
        }

        /// <summary>
        /// 按照指定算法计算对称加密
        /// </summary>
        /// <param name="data">加密数据</param>
        /// <param name="key">加密密钥</param>
        /// <param name="type">加密方式</param>
        /// <returns>密文</returns>
        public static byte[] Encrypt(byte[] data, byte[] key, SymmetricCryptogramType type)
        {
            // With no separate IV, the one key array is fitted twice: once to KeySize and once to
            // BlockSize.
            return Encrypt(data, key, key, type);
        }

        /// <summary>
        /// 按照指定算法计算对称加密
        /// </summary>
        /// <param name="data">加密数据</param>
        /// <param name="key">加密密钥</param>
        /// <param name="iv">密钥向量</param>
        /// <param name="type">加密方式</param>
        /// <returns>密文</returns>
        public static byte[] Encrypt(byte[] data, byte[] key, byte[] iv, SymmetricCryptogramType type)
        {
            // Any key or IV length is accepted because ReSizeBytes turns the algorithm's bit sizes
            // into byte lengths; for Aes.Create's default 256-bit key and 128-bit block the arrays
            // become 32 and 16 bytes.
            try
            {
                //获取对称加密算法
                using (SymmetricAlgorithm algorithm = GetAlgorithm(type))
                {
                    //调整密钥（bit/8=byte）
                    byte[] aKey = ReSizeBytes(key, algorithm.KeySize);
                    //调整密钥向量（bit/8=byte）
                    byte[] aIV = ReSizeBytes(iv, algorithm.BlockSize);

                    // TransformFinalBlock processes all of data in one call, so the result already
                    // includes the final padded block under the algorithm's default mode and
                    // padding.
                    byte[] result = null;

                    //创建加密器
                    using (ICryptoTransform encryptor = algorithm.CreateEncryptor(aKey, aIV))
                    {
                        //进行转换
                        result = encryptor.TransformFinalBlock(data, 0, data.Length);
                    }

                    return result;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from creating the algorithm, fitting the key or transforming reach
                // the caller; nothing is handled here.
                throw ex;
            }
        }

        /// <summary>
        /// 调整字节数组长度
        /// </summary>
        /// <param name="value">字节数组</param>
        /// <param name="length">数组长度</param>
        /// <returns>新数组</returns>
        private static byte[] ReLengthBytes(byte[] value, int length)
        {
            byte[] temp = new byte[length];
            // The new array starts zero-filled, so a shorter input is copied and zero-padded: 5
            // bytes fitted to 8 give those 5 bytes and then 3 zeros. A null array throws
            // NullReferenceException here.
            if (value.Length <= length)
            {
                for (int i = 0; i < value.Length; i++)
                {
                    temp[i] = value[i];
                }
            }
            else
            {
                // Longer inputs are folded by XOR, with j wrapping back to 0; fitting 6 bytes
                // b0..b5 to 4 gives b0^b4, b1^b5, b2, b3.
                int j = 0;
                for (int i = 0; i < value.Length; i++)
                {
                    temp[j++] ^= value[i];
                    if (j >= temp.Length) j = 0;
                }
            }
            return temp;
        }

        /// <summary>
        /// 调整字节数组长度(bit/8=byte)
        /// </summary>
        /// <param name="value">字节数组</param>
        /// <param name="size">数组长度（bit）</param>
        /// <returns>新数组</returns>
        private static byte[] ReSizeBytes(byte[] value, int size)
        {
            // size is in bits, and integer division drops any remainder that is not a whole byte.
            return ReLengthBytes(value, size / 8);
        }

        /// <summary>
        /// 获取对称加密算法
        /// </summary>
        /// <param name="type">加密算法</param>
        /// <returns>对称加密算法对象</returns>
        private static SymmetricAlgorithm GetAlgorithm(SymmetricCryptogramType type)
        {
            // Each call returns a new algorithm instance, which the caller owns and disposes in
            // its using block.
            switch (type)
            {
                case SymmetricCryptogramType.DES:
                    return DES.Create();
                case SymmetricCryptogramType.TripleDES:
                    return TripleDES.Create();
                case SymmetricCryptogramType.Aes:
                    return Aes.Create();
                case SymmetricCryptogramType.Rijndael:
                    return Rijndael.Create();
                // Any value without a case, including an undefined integer cast to the enum, falls
                // back to Rijndael.
                default:
                    return Rijndael.Create();
            }
        }
        #endregion

        #region ==解密==

        /// <summary>
        /// 按照默认算法计算对称解密
        /// </summary>
        /// <param name="value">密文</param>
        /// <param name="key">加密密钥</param>
        /// <returns>明文</returns>
        public static string Decrypt(string value, string key)
        {
            return Decrypt(value, key, DefaultCryptogramType);
        }

        /// <summary>
        /// 按照指定算法计算对称解密
        /// </summary>
        /// <param name="value">密文</param>
        /// <param name="key">加密密钥</param>
        /// <param name="type">加密方式</param>
        /// <returns>明文</returns>
        public static string Decrypt(string value, string key, SymmetricCryptogramType type)
        {
            // value must be Base64 text as returned by Encrypt(string, string, type), and the key
            // is converted exactly as in encryption so the same key and IV are derived.
            byte[] bytes = ConvertHelper.ToBytesFromBase64(value);
            byte[] keys = ConvertHelper.ToBytes(key);
            // The text round-trips only if this conversion matches the one applied to the
            // plaintext in Encrypt.
            return ConvertHelper.ToString(Decrypt(bytes, keys, keys, type));
        }

        /// <summary>
        /// 按照默认算法计算对称解密
        /// </summary>
        /// <param name="data">加密数据</param>
        /// <param name="key">加密密钥</param>
        /// <returns>明文</returns>
        public static byte[] Decrypt(byte[] data, byte[] key)
        {
            return Decrypt(data, key, DefaultCryptogramType);
        }

        /// <summary>
        /// 按照指定算法计算对称解密
        /// </summary>
        /// <param name="data">加密数据</param>
        /// <param name="key">加密密钥</param>
        /// <param name="type">加密方式</param>
        /// <returns>明文</returns>
        public static byte[] Decrypt(byte[] data, byte[] key, SymmetricCryptogramType type)
        {
            return Decrypt(data, key, key, type);
        }

        /// <summary>
        /// 按照指定算法计算对称解密
        /// </summary>
        /// <param name="data">加密数据</param>
        /// <param name="key">加密密钥</param>
        /// <param name="iv">密钥向量</param>
        /// <param name="type">加密方式</param>
        /// <returns>明文</returns>
        public static byte[] Decrypt(byte[] data, byte[] key, byte[] iv, SymmetricCryptogramType type)
        {
            // Key and IV are fitted by the same ReSizeBytes rule as in Encrypt, which lets a key
            // of any length decrypt its own ciphertext.
            try
            {
                //获取对称加密算法
                using (SymmetricAlgorithm algorithm = GetAlgorithm(type))
                {
                    //调整密钥（bit/8=byte）
                    byte[] aKey = ReSizeBytes(key, algorithm.KeySize);
                    //调整密钥向量（bit/8=byte）
                    byte[] aIV = ReSizeBytes(iv, algorithm.BlockSize);

                    byte[] result = null;

                    //创建解密器
                    using (ICryptoTransform decryptor = algorithm.CreateDecryptor(aKey, aIV))
                    {
                        //进行转换
                        result = decryptor.TransformFinalBlock(data, 0, data.Length);
                    }

                    return result;
                }
            }
            catch (Exception ex)
            {
                // Failures reach the caller, including a CryptographicException from a padding
                // check that fails under a mismatched key or type.
                throw ex;
            }
        }
        #endregion
        #endregion
    }
}
