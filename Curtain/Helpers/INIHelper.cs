/*
 * Reads and writes key values in INI files through the WindowsAPI wrappers, either by static calls
 * that take a path each time or by an instance bound to one path through Create. A path containing
 * no colon is treated as relative and turned into an absolute one by
 * ApplicationInformation.GetAbsolutePath before use. Reads give null when the file is missing or
 * the read call fails, and TryRead turns that null into a bool.
 */
using System;
using System.IO;
using System.Security;
using Curtain.Windows;

namespace Curtain.Helpers
{
    /// <summary>
    /// ini工具
    /// </summary>
    public class INIHelper
    {
        /// <summary>
        /// Buffer capacity handed to WindowsAPI.ReadINI for the value it reads back.
        /// </summary>
        const int INI_SIZE = 2048;
        #region external Static tool of INI
        /// <summary>
        /// 写入
        /// </summary>
        /// <param name="section">INI文件中的段落</param>
        /// <param name="key">section下的键</param>
        /// <param name="value">section下的键的值</param>
        /// <param name="filePath">INI文件路径</param>
        /// <returns>调用是否成功</returns>
        public static bool Write(string section, string key, string value, string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return false;
            }
            // No colon means no drive letter, so "config.ini" is resolved, while
            // "C:\app\config.ini" is used as given.
            if (filePath.IndexOf(':') == -1)
            {
                filePath = Curtain.Windows.ApplicationInformation.GetAbsolutePath(filePath);
            }
            return WindowsAPI.WriteINI(section, key, value, filePath);
        }

        /// <summary>
        /// 读取
        /// </summary>
        /// <param name="section">INI文件中的段落</param>
        /// <param name="key">section下的键</param>
        /// <param name="filePath">INI文件路径</param>
        /// <returns>section下的键的值</returns>
        public static string Read(string section, string key, string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                return null;
            }
            if (filePath.IndexOf(':') == -1)
            {
                filePath = Curtain.Windows.ApplicationInformation.GetAbsolutePath(filePath);
            }
            // A missing file returns null without calling ReadINI, so callers cannot tell a
            // missing file from a missing key.
            if (File.Exists(filePath))
            {
                // The default passed to ReadINI is null.
                if (WindowsAPI.ReadINI(section, key, null, out string value, INI_SIZE, filePath))
                {
                    return value;
                }
            }
            return null;
        }
        #endregion external Static tool of INI

        private readonly string _filePath;

        /// <summary>
        /// Private, so instances come only through Create, which rejects blank paths before IndexOf
        /// can see a null.
        /// </summary>
        private INIHelper(string filePath)
        {
            if (filePath.IndexOf(':') == -1)
            {
                filePath = Curtain.Windows.ApplicationInformation.GetAbsolutePath(filePath);
            }
            // The stored path already contains a colon, so the static Write and Read leave it
            // unchanged.
            _filePath = filePath;
        }
        /// <summary>
        /// 初始化INI工具
        /// </summary>
        /// <param name="filePath">.ini文件的地址(支持相对当前环境路径)</param>
        [Obsolete("INIHelper.IniFile is Obsolete, Please Use INIHelper.Create")]
        public static INIHelper IniFile(string filePath)
        {
            return Create(filePath);
        }
        /// <summary>
        /// 初始化INI工具
        /// </summary>
        /// <param name="filePath">.ini文件的地址(支持相对当前环境路径)</param>
        public static INIHelper Create(string filePath)
        {
            // A blank path yields null instead of an exception, so callers must check the result.
            return string.IsNullOrWhiteSpace(filePath) ? null : new INIHelper(filePath);
        }

        /// <summary>
        /// 写入
        /// </summary>
        /// <param name="section">INI文件中的段落，使用INIHelper时填入。</param>
        /// <param name="key">section下的键</param>
        /// <param name="value">section下的键的值</param>
        /// <returns>调用是否成功</returns>
        public bool Write(string section, string key, string value)
        {
            return Write(section, key, value, this._filePath);
        }

        /// <summary>
        /// 读取
        /// </summary>
        /// <param name="section">INI文件中的段落，使用INIHelper时填入。</param>
        /// <param name="key">section下的键</param>
        /// <returns>section下的键的值</returns>
        public string Read(string section, string key)
        {
            return Read(section, key, this._filePath);
        }

        /// <summary>
        /// 读取
        /// </summary>
        /// <param name="section">INI文件中的段落，使用INIHelper时填入。</param>
        /// <param name="key">section下的键</param>
        /// <param name="value">[Out]section下的键的值</param>
        /// <returns>section下的键的值</returns>
        public bool TryRead(string section, string key, out string value)
        {
            value = this.Read(section, key);
            // An empty string still counts as success; only null reports failure.
            return value != null;
        }
    }
}
