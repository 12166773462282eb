/*
 * Reads and writes single INI values through the kernel32 profile-string functions, and supplies a
 * null-tolerant dictionary. INIHelper's static Write and Read do the work: a path without a colon
 * is resolved against the application base directory, and values are exchanged as UTF-8 bytes. An
 * INIHelper instance resolves its path once in the constructor and passes it to those same static
 * methods. KeyValues extends Dictionary with hiding members that return defaults instead of
 * throwing on null or absent keys.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;

namespace Curtain.DataAccess
{
    internal class INIHelper
    {
        #region 常数
        /// <summary>
        /// Read's buffer holds at most this many bytes, so a longer stored value comes back cut
        /// short.
        /// </summary>
        private const int INI_SIZE = 2048;
        #endregion

        #region kernel32操作INI文件 DllImport
        /// <summary>
        /// The value is declared as a byte array rather than a string, so the UTF-8 bytes that
        /// Write builds are handed to the API as they are.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern int WritePrivateProfileString(string section, string key, byte[] value, string filePath);
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key, byte[] defValue, byte[] refValue, int size, string filePath);
        #endregion

        #region 静态方法 
        /// <summary>
        /// 往INI写值
        /// </summary>
        /// <param name="section">节，如[DataBase]</param>
        /// <param name="key">键，如DBName</param>
        /// <param name="value">值，如Biu</param>
        /// <param name="filePath">INI文件路径</param>
        /// <returns>成功（true），失败（false）</returns>
        public static bool Write(string section, string key, string value, string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                // 没有可以写的文件
                return false;
            }
            // A path with no colon is treated as relative, so "db.ini" becomes the base directory
            // plus "db.ini", while "C:\cfg\db.ini" is kept as given.
            if (filePath.IndexOf(':') == -1)
            {
                filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, filePath);
            }
            Encoding encode = Encoding.UTF8;
            // The appended "\0" ends the byte buffer as a terminated string, and a nonzero return
            // counts as success; a null value becomes just "\0", an empty entry.
            return WritePrivateProfileString(section, key, encode.GetBytes(value + "\0"), filePath) > 0;
        }

        /// <summary>
        /// 读取INI值
        /// </summary>
        /// <param name="section">节，如[DataBase]</param>
        /// <param name="key">键，如DBName</param>
        /// <param name="filePath">INI文件路径</param>
        /// <returns>返回获取的值，没有获取到则返回null</returns>
        public static string Read(string section, string key, string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return null;
            }
            if (filePath.IndexOf(':') == -1)
            {
                filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, filePath);
            }
            // When the file is absent, Read returns null without calling the API.
            if (File.Exists(filePath))
            {
                Encoding encode = Encoding.UTF8;
                byte[] byteArray = new byte[INI_SIZE];
                // With a null default, a missing key copies nothing and size is 0, so the result
                // is an empty string; null comes only from a blank path or an absent file.
                int size = GetPrivateProfileString(section, key, null, byteArray, INI_SIZE, filePath);
                // Only the first size bytes are decoded, which leaves out the terminator and the
                // unused rest of the buffer.
                return encode.GetString(byteArray, 0, size);
            }
            else
            {
                /* 文件不存在，没有获取到值，返回null */
                return null;
            }
        }
        #endregion

        #region 实例化操作

        private readonly string _filePath = null;
        /// <summary>
        /// 创建INI文件路径
        /// </summary>
        /// <param name="filePath">INI文件路径</param>
        private INIHelper(string filePath)
        {
            if (filePath.IndexOf(':') == -1)
            {
                filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, filePath);
            }
            _filePath = filePath;
        }
        /// <summary>
        /// Returning null for a blank path keeps null away from the constructor, whose IndexOf call
        /// would throw on it.
        /// </summary>
        public static INIHelper IniFile(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return null;
            }
            return new INIHelper(filePath);
        }
        /// <summary>
        /// 往INI写值
        /// </summary>
        /// <param name="section">节，如[DataBase]</param>
        /// <param name="key">键，如DBName</param>
        /// <param name="value">值，如Biu</param>
        /// <returns>成功（true），失败（false）</returns>
        public bool Write(string section, string key, string value)
        {
            return Write(section, key, value, _filePath);
        }
        /// <summary>
        /// 读取INI值
        /// </summary>
        /// <param name="section">节，如[DataBase]</param>
        /// <param name="key">键，如DBName</param>
        /// <returns>返回获取的值，没有获取到则返回null</returns>
        public string Read(string section, string key)
        {
            return Read(section, key, _filePath);
        }
        #endregion
    }

    [Serializable]
    internal class KeyValues<TKey, TValue> : Dictionary<TKey, TValue>
    {
        /// <summary>
        /// The getter returns default for a null or absent key instead of throwing, and the setter
        /// adds or overwrites; because these members hide rather than override, a caller holding
        /// the object as a Dictionary gets the base behaviour.
        /// </summary>
        public new TValue this[TKey key]
        {
            get
            {
                if (key == null)
                    return default;
                if (base.ContainsKey(key))
                    return base[key];
                return default;
            }
            set
            {
                if (key == null)
                    return;
                if (base.ContainsKey(key))
                    base[key] = value;
                else
                    this.Add(key, value);
            }
        }
        public TValue GetValue(TKey key)
        {
            return this[key];
        }
        /// <summary>
        /// The result is null when the key is null, absent, or maps to a null value.
        /// </summary>
        public string GetStringValue(TKey key)
        {
            if (key == null)
                return null;
            var value = this[key];
            return value?.ToString();
        }
        public new bool ContainsKey(TKey key)
        {
            if (key == null)
                return false;
            return base.ContainsKey(key);
        }
        public new bool TryGetValue(TKey key, out TValue value)
        {
            if (key == null)
            {
                value = default;
                return false;
            }
            return base.TryGetValue(key, out value);
        }
        public bool TryGetStringValue(TKey key, out string value)
        {
            if (key == null)
            {
                value = null;
                return false;
            }
            // A key that is present but holds a null value still returns true, with a null string.
            if (base.TryGetValue(key, out TValue outValue))
            {
                value = outValue?.ToString();
                return true;
            }
            value = null;
            return false;
        }
        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("{[");
            // The pairs are walked through the non-generic interface, with each Current cast back
            // to a KeyValuePair.
            var enumerator = GetEnumerator() as IEnumerator;
            enumerator.Reset();
            int n = 0;
            while (enumerator.MoveNext())
            {
                if (n++ > 0)
                    stringBuilder.Append(",");
                var item = (KeyValuePair<TKey, TValue>)enumerator.Current;
                // Two entries give output like {[{a:1},{b:}]}; a null value prints as empty text.
                stringBuilder.Append("{" + item.Key.ToString() + ":" + item.Value?.ToString() + "}");
            }
            stringBuilder.Append("]}");
            return stringBuilder.ToString();
        }
    }
}
