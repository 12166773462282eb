/*
 * Shared helpers for both ZIP providers. Thin wrappers over
 * Curtain.Systems.Serialization.BinaryFormatter turn objects into bytes and back. Two functions
 * pick a free save-as name when a target file or directory already exists.
 */
using Curtain.Systems.Serialization;
using System;
using System.IO;

namespace Curtain.Framework.Zip
{
    internal static class ZipFileHelper
    {
        #region 序列化相关
        internal static byte[] Serialize(object value)
        {
            return BinaryFormatter.Serialize(value);
        }

        internal static void Serialize(Stream stream, object value)
        {
            BinaryFormatter.Serialize(stream, value);
        }

        internal static object Deserialize(byte[] bytes)
        {
            return BinaryFormatter.Deserialize<object>(bytes);
        }

        internal static object Deserialize(Stream stream)
        {
            return BinaryFormatter.Deserialize<object>(stream);
        }
        #endregion
        internal static string GetSaveAsFileName(string fileName)
        {
            string extension = Path.GetExtension(fileName);
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);
            var directory = Path.GetDirectoryName(fileName);
            // Tries "name - (1).ext" first and counts up until no file exists. For example,
            // C:\a\r.zip with r - (1).zip taken gives C:\a\r - (2).zip. Only files are checked.
            string saveAsName = Path.Combine(directory, fileNameWithoutExtension) + " - (1)";
            var n = 1;
            while (File.Exists(saveAsName + extension))
            {
                n++;
                saveAsName = Path.Combine(directory, fileNameWithoutExtension) + n.ToString(" - (#)");
            }
            return saveAsName + extension;
        }

        internal static string GetSaveAsDirectoryName(string directoryName)
        {
            // Trailing separators are removed first, so C:\out\ becomes C:\out - (1) rather than a
            // name inside the directory.
            string trimmedName = directoryName.TrimEnd(Path.DirectorySeparatorChar);
            string result = trimmedName + " - (1)";
            int value = 1;
            while (Directory.Exists(result))
            {
                value++;
                result = trimmedName + value.ToString(" - (#)");
            }
            return result;
        }
    }
}
