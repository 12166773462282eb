/*
 * Computes message digests with MD5 or one of the SHA family, returning raw bytes or, for string
 * input, the digest turned back into text through ConvertHelper.ToXString. Overloads without a
 * type use DefaultCryptogramType, which starts as SHA1 and is shared by all callers. The
 * byte-array Encrypt is the core: it asks GetAlgorithm for a new algorithm instance and disposes
 * it after one hash.
 */
using System;
using System.IO;
using System.Security.Cryptography;

using Curtain.Helpers;

namespace Curtain.Systems.Cryptography
{
    /// <summary>
    /// 哈希加密工具类
    /// </summary>
    /// <remarks>
    /// Using System.Security.Cryptography;
    /// </remarks>
    public static class HashCryptogram
    {
        #region ==字段==

        /// <summary>
        /// 默认算法
        /// </summary>
        public static HashCryptogramType DefaultCryptogramType { get; set; } = HashCryptogramType.SHA1;

        #endregion

        #region ==方法==

        #region ==Hash加密==

        /// <summary>
        /// 按照默认算法计算 Hash 加密
        /// </summary>
        /// <param name="value">加密内容</param>
        /// <returns>密文</returns>
        public static string Encrypt(string value)
        {
            return Encrypt(value, DefaultCryptogramType);
        }

        /// <summary>
        /// 按照指定算法计算 Hash 加密
        /// </summary>
        /// <param name="value">加密内容</param>
        /// <param name="type">加密方式</param>
        /// <returns>密文</returns>
        public static string Encrypt(string value, HashCryptogramType type)
        {
            // Input text becomes bytes through ConvertHelper.ToBytes, so equal strings give equal
            // digests only under that same conversion.
            return ConvertHelper.ToXString(Encrypt(ConvertHelper.ToBytes(value), type));
        }

        /// <summary>
        /// 按照默认算法计算 Hash 加密
        /// </summary>
        /// <param name="data">加密数据</param>
        /// <returns>密文</returns>
        public static byte[] Encrypt(byte[] data)
        {
            return Encrypt(data, DefaultCryptogramType);
        }

        /// <summary>
        /// 按照指定算法计算 Hash 加密
        /// </summary>
        /// <param name="data">加密数据</param>
        /// <param name="type">加密方式</param>
        /// <returns>密文</returns>
        public static byte[] Encrypt(byte[] data, HashCryptogramType type)
        {
            try
            {
                // A new instance per call keeps instances unshared, and the digest length follows
                // the type, for example 32 bytes for SHA256 and 64 for SHA512.
                using (HashAlgorithm algorithm = GetAlgorithm(type))
                    return algorithm.ComputeHash(data);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取哈希算法
        /// </summary>
        /// <param name="type">加密算法</param>
        /// <returns>哈希算法对象</returns>
        private static HashAlgorithm GetAlgorithm(HashCryptogramType type)
        {
            switch (type)
            {
                case HashCryptogramType.MD5:
                    return MD5.Create();
                case HashCryptogramType.SHA1:
                    return SHA1.Create();
                case HashCryptogramType.SHA256:
                    return SHA256.Create();
                case HashCryptogramType.SHA384:
                    return SHA384.Create();
                case HashCryptogramType.SHA512:
                    return SHA512.Create();
                // Any value outside the five listed cases falls back to MD5 rather than throwing,
                // so an unexpected type still yields a 16-byte digest.
                default:
                    return MD5.Create();
            }
        }
        #endregion
        #endregion
    }
}
