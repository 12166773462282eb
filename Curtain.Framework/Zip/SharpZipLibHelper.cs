/*
 * Compresses and extracts data in the ZIP format with SharpZipLib's ZipOutputStream and
 * ZipInputStream. In-memory inputs (objects serialized by ZipFileHelper, byte arrays and streams)
 * go through ZipInn, which writes a single entry. They come back out through the byte and stream
 * Unzip overloads, which read only the first entry. The file and directory methods open
 * FileStreams themselves. A single file becomes one entry named after the file, while ZipStep
 * walks a directory recursively so that each file and folder gets its own entry under the
 * directory's name. Path-based methods report argument problems as negative codes, and share
 * target-exists handling through ZipFileHelper's save-as naming.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace Curtain.Framework.Zip
{
    /// <summary>
    /// 使用SharpZipLib.dll程序集 的压缩解压提供程序。
    /// </summary>
    public static class SharpZipLibHelper
    {

        /// <summary>
        /// 压缩指定对象为byte数组
        /// </summary>
        /// <param name="value">指定对象值</param>
        /// <param name="zipPassword">压缩密码</param>
        /// <param name="level">压缩等级</param>
        /// <returns></returns>
        public static byte[] Zip(object value, string zipPassword = null, int level = 6)
        {
            if (value == null)
            {
                return null;
            }
            // The serialized bytes go through the byte-array overload, so an object that
            // serializes to an empty array also yields null.
            return Zip(ZipFileHelper.Serialize(value), zipPassword, level);
        }

        /// <summary>
        /// 压缩byte数组
        /// </summary>
        /// <param name="bytes">待压缩的byte数组</param>
        /// <param name="zipPassword">压缩密码</param>
        /// <param name="level">压缩等级</param>
        /// <returns></returns>
        public static byte[] Zip(byte[] bytes, string zipPassword = null, int level = 6)
        {
            // Null or empty input returns null instead of an archive with an empty entry.
            if (bytes == null || bytes.Length == 0)
            {
                return null;
            }
            using (MemoryStream inStream = new MemoryStream(bytes))
            {
                return Zip(inStream, zipPassword, level);
            }
        }
        /// <summary>
        /// 压缩输入流为byte数组
        /// </summary>
        /// <param name="inStream">待压缩的流</param>
        /// <param name="zipPassword">压缩密码</param>
        /// <param name="level">压缩等级。范围为0到9(9为最合理的压缩率)</param>
        /// <returns></returns>
        public static byte[] Zip(Stream inStream, string zipPassword = null, int level = 6)
        {
            // Only null is rejected. CopyTo reads from the stream's current position, so a stream
            // already read to its end produces an archive holding one empty entry.
            if (inStream == null)
            {
                return null;
            }
            using (MemoryStream memoryStream = new MemoryStream())
            {
                Zip(inStream, memoryStream, zipPassword, level);
                return memoryStream.ToArray();
            }

        }

        /// <summary>
        /// 把指定流压缩到另一个流
        /// </summary>
        /// <param name="inStream"></param>
        /// <param name="outStream"></param>
        /// <param name="zipPassword"></param>
        /// <param name="level"></param>
        public static void Zip(Stream inStream, Stream outStream, string zipPassword = null, int level = 6)
        {
            // Every archive written this way holds one entry named "zip"; the Unzip overloads
            // ignore the name and simply take the first entry.
            ZipInn(inStream, outStream, "zip", zipPassword, level);
        }

        /// <summary>
        /// Sets up the ZIP writer on outStream. The password is set before the entry is written so
        /// that it applies to that entry, and SetLevel takes a deflate level from 0 (no
        /// compression) to 9. Finish writes the archive's closing central directory after the data.
        /// </summary>
        private static void ZipInn(Stream inStream, Stream outStream, string zipName = "zip", string zipPassword = null, int level = 6)
        {
            using (ZipOutputStream zipStream = new ZipOutputStream(outStream))
            {
                zipStream.Password = zipPassword;
                zipStream.SetLevel(level);
                ZipInn(inStream, zipStream, zipName);
                zipStream.Finish();
            }
        }

        /// <summary>
        /// Adds one entry and copies inStream into it from the stream's current position; the entry
        /// is closed by the caller's Finish or by the next PutNextEntry.
        /// </summary>
        private static void ZipInn(Stream inStream, ZipOutputStream zipStream, string zipName)
        {
            ZipEntry zipFile = new ZipEntry(zipName);
            zipStream.PutNextEntry(zipFile);
            inStream.CopyTo(zipStream);
        }

        /// <param name="tozipFile">待压缩文件路径</param>
        /// <param name="zipedFile">压缩后的文件路径</param>
        /// <param name="tedMode">目标文件存在时的处理方式</param>
        /// <param name="zipPassword">压缩密码</param>
        /// <param name="level">压缩等级。范围为0到9(9为最合理的压缩率)</param>
        /// <returns>返回原文件的字节(大于0代表打包成功)</returns>
        public static int ZipFile(string tozipFile, string zipedFile, TargetExistsDoMode tedMode, string zipPassword = null, int level = 6)
        {
            // Success is reported as the source file's length in bytes rather than 0. -5 means
            // opening a file or compressing threw. The other codes are -1 for blank paths, -2 for
            // a missing source, -3 for a target without a file name and -4 for an existing target
            // in Stop mode.
            const int close = -5;
            if (string.IsNullOrWhiteSpace(tozipFile) || string.IsNullOrWhiteSpace(zipedFile))
            {
                return -1;
            }

            if (!File.Exists(tozipFile))
            {
                return -2;
            }
            // A target such as C:\out\ has an empty file-name part and is refused with -3.
            if (string.IsNullOrWhiteSpace(Path.GetFileName(zipedFile)))
            {
                return -3;
            }
            // Stop returns -4 and SaveAs switches to a free "name - (n)" path. Any other mode
            // keeps the path, and FileMode.Create below truncates the existing file.
            if (File.Exists(zipedFile))
            {
                if (tedMode == TargetExistsDoMode.Stop)
                {
                    return -4;
                }
                else if (tedMode == TargetExistsDoMode.SaveAs)
                {
                    zipedFile = ZipFileHelper.GetSaveAsFileName(zipedFile);
                }
            }
            try
            {
                using (FileStream zipedStream = File.Open(zipedFile, FileMode.Create, FileAccess.ReadWrite))
                {
                    using (var fileStream = File.Open(tozipFile, FileMode.Open, FileAccess.Read))
                    {
                        // The single entry is named by the source's bare file name, with no
                        // directory part.
                        ZipInn(fileStream, zipedStream, Path.GetFileName(tozipFile), zipPassword, level);
                        // Length is read while fileStream is still open and capped to fit an int.
                        // For example, a 3 GB source returns 2147483647, and an empty source
                        // returns 0.
                        return (int)Math.Min(fileStream.Length, int.MaxValue);
                    }
                }
            }
            catch
            {
                // Any exception from opening either file or from compressing is caught and
                // reported as -5.
                return close;
            }
        }

        /// <param name="tozipDirectory">待压缩目录路径</param>
        /// <param name="zipedFile">压缩后的文件路径</param>
        /// <param name="zipPassword">压缩密码</param>
        /// <param name="level">压缩等级。范围为0到9(9为最合理的压缩率)</param>
        /// <returns></returns>
        public static int ZipDirectory(string tozipDirectory, string zipedFile, TargetExistsDoMode tedMode, string zipPassword = null, int level = 6)
        {
            // Only a failure to open the target becomes -5. Exceptions from walking the directory
            // or compressing propagate to the caller after the finally block disposes the target.
            const int close = -5;
            if (string.IsNullOrWhiteSpace(tozipDirectory) || string.IsNullOrWhiteSpace(zipedFile))
            {
                return -1;
            }
            if (!Directory.Exists(tozipDirectory))
            {
                return -2;
            }
            if (string.IsNullOrWhiteSpace(Path.GetFileName(zipedFile)))
            {
                return -3;
            }

            if (File.Exists(zipedFile))
            {
                if (tedMode == TargetExistsDoMode.Stop)
                {
                    return -4;
                }
                else if (tedMode == TargetExistsDoMode.SaveAs)
                {
                    zipedFile = ZipFileHelper.GetSaveAsFileName(zipedFile);
                }
            }
            FileStream zipedStream = null;
            try
            {
                zipedStream = File.Open(zipedFile, FileMode.Create, FileAccess.ReadWrite);
            }
            catch
            {
                return close;
            }
            try
            {
                using (ZipOutputStream zipStream = new ZipOutputStream(zipedStream))
                {
                    DirectoryInfo di = new DirectoryInfo(tozipDirectory);
                    zipStream.Password = zipPassword;
                    // Password and level are set before ZipStep writes the first entry so they
                    // apply to every entry in the archive.
                    zipStream.SetLevel(level);
                    // Entry names start with the directory's own name. Zipping C:\data\logs yields
                    // logs/, logs/a.txt, logs/sub/ and logs/sub/b.txt.
                    ZipStep(tozipDirectory, zipStream, di.Name);
                    zipStream.Finish();
                    return 0;
                }
            }
            finally
            {
                // The finally block disposes the target even when ZipStep throws; calling Dispose
                // on a FileStream more than once is allowed.
                zipedStream.Dispose();
            }
        }

        /// <summary>
        /// Writes one directory level. First comes an entry for the directory itself, so empty
        /// folders survive. Then each child follows: subdirectories recurse with parentPath
        /// extended by the child's name, and files are copied into entries under parentPath.
        /// CleanName converts the local path to ZIP form, e.g. logs\sub on Windows becomes
        /// logs/sub, and the trailing separator marks a directory entry.
        /// </summary>
        private static void ZipStep(string tozipDirectory, ZipOutputStream zipStream, string parentPath)
        {
            string[] filenames = Directory.GetFileSystemEntries(tozipDirectory);
            var directoryEntry = new ZipEntry(ZipEntry.CleanName(parentPath + Path.DirectorySeparatorChar.ToString()));
            zipStream.PutNextEntry(directoryEntry);
            foreach (string file in filenames)
            {
                // GetFileSystemEntries returns files and subdirectories together, so
                // Directory.Exists tells them apart.
                if (Directory.Exists(file))
                {
                    string childPath = Path.Combine(parentPath, Path.GetFileName(file));
                    ZipStep(file, zipStream, childPath);
                }
                else
                {
                    // Each source file is opened read-only and closed once copied; its entry is
                    // finished by the next PutNextEntry or by the caller's Finish.
                    using (FileStream stream = File.Open(file, FileMode.Open, FileAccess.Read))
                    {
                        ZipEntry entry = new ZipEntry(ZipEntry.CleanName(Path.Combine(parentPath, Path.GetFileName(file))));
                        zipStream.PutNextEntry(entry);
                        stream.CopyTo(zipStream);
                    }
                }
            }
        }

        /// <summary>
        /// 压缩文件或目录
        /// </summary>
        /// <param name="tozip">待压缩文件路径或者文件目录</param>
        /// <param name="zipedFile">压缩后的文件路径</param>
        /// <param name="zipPassword">压缩密码</param>
        /// <param name="level">压缩等级。范围为0到9(9为最合理的压缩率)</param>
        /// <returns></returns>
        public static int Zip(string tozip, string zipedFile, TargetExistsDoMode tedMode, string zipPassword = null, int level = 6)
        {
            if (string.IsNullOrWhiteSpace(tozip) || string.IsNullOrWhiteSpace(zipedFile))
            {
                return -1;
            }
            // Directories are checked before files. A path that is neither returns -2, the same
            // code the inner methods use for a missing source.
            if (Directory.Exists(tozip))
            {
                return ZipDirectory(tozip, zipedFile, tedMode, zipPassword, level);
            }
            else if (File.Exists(tozip))
            {
                return ZipFile(tozip, zipedFile, tedMode, zipPassword, level);
            }
            return -2;
        }

        /// <summary>
        /// 将压缩后的byte数组解压缩为原始对象。
        /// </summary>
        /// <param name="data">待解压缩的byte数组。</param>
        /// <param name="unzipPassword">解压包密码。</param>
        /// <returns></returns>
        public static object UnzipObject(byte[] data, string unzipPassword = null)
        {
            // Null or empty data returns null without opening a ZIP reader.
            if (data == null || data.Length == 0)
            {
                return null;
            }
            using (MemoryStream inStream = new MemoryStream(data))
            {
                using (ZipInputStream zipStream = new ZipInputStream(inStream))
                {
                    zipStream.Password = unzipPassword;
                    var entry = zipStream.GetNextEntry();
                    if (entry == null) return null;
                    // The object is deserialized directly from the first entry's data; an archive
                    // with no entries gives null.
                    return ZipFileHelper.Deserialize(zipStream);
                }
            }
        }

        /// <summary>
        /// 解压缩byte数组
        /// </summary>
        /// <param name="data">待解压缩的byte数组</param>
        /// <param name="unzipPassword">解压包密码</param>
        /// <returns></returns>
        public static byte[] Unzip(byte[] data, string unzipPassword = null)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }
            using (MemoryStream outStream = new MemoryStream())
            {
                Unzip(data, outStream, unzipPassword);
                return outStream.ToArray();
            }
        }
        /// <summary>
        /// 解压缩byte数组
        /// </summary>
        public static void Unzip(byte[] data, Stream outStream, string unzipPassword = null)
        {
            // Invalid input ends the call without writing anything to outStream.
            if (data == null || data.Length == 0 || outStream == null)
            {
                return;
            }

            using (MemoryStream inStream = new MemoryStream(data))
            {
                using (ZipInputStream zipStream = new ZipInputStream(inStream))
                {
                    zipStream.Password = unzipPassword;
                    // Only the first entry is copied; an archive without entries leaves outStream
                    // unchanged.
                    var entry = zipStream.GetNextEntry();
                    if (entry == null) return;
                    zipStream.CopyTo(outStream);
                }
            }
        }

        /// <summary>
        /// 解压缩输入流，适用于单文件的压缩包
        /// </summary>
        /// <param name="inStream">待解压缩的流。仅适用于一个流为单文件压缩包的解压缩</param>
        /// <param name="unzipPassword">解压包密码</param>
        /// <returns></returns>
        public static byte[] Unzip(Stream inStream, string unzipPassword = null)
        {
            if (inStream == null)
            {
                return null;
            }
            using (MemoryStream memoryStream = new MemoryStream())
            {
                Unzip(inStream, memoryStream, unzipPassword);
                return memoryStream.ToArray();
            }
        }
        /// <summary>
        /// 解压缩流。流为压缩包的时候并且压缩包为多文件的时候用途不大，适用于单文件的压缩包，和压缩的非压缩包。
        /// </summary>
        /// <param name="inStream">待解压缩的流。仅适用于一个流为单文件压缩包的解压缩</param>
        /// <param name="outStream">解压后的输出流</param>
        /// <param name="unzipPassword">解压包密码</param>
        public static void Unzip(Stream inStream, Stream outStream, string unzipPassword = null)
        {
            // Unlike the byte overloads there are no null checks here, and outStream is not
            // rewound afterwards, so callers reading it must reset Position themselves.
            using (ZipInputStream zipStream = new ZipInputStream(inStream))
            {
                zipStream.Password = unzipPassword;

                // 开始解压：获取条目  
                UnzipInn(outStream, zipStream);
            }
        }

        private static void UnzipInn(Stream outStream, ZipInputStream zipStream)
        {
            // Copies the first entry only; any further entries are left unread, and an archive
            // with no entries writes nothing.
            var hasEntry = zipStream.GetNextEntry() != null;
            if (hasEntry)
            {
                zipStream.CopyTo(outStream);
            }
        }

        /// <summary>
        /// 解压缩一个文件
        /// </summary>
        /// <param name="zipedFile">待解压缩的文件路径</param>
        /// <param name="unzipDirectory">解压缩目录路径</param>
        /// <param name="tedMode">目标文件存在时的处理方式</param>
        /// <param name="unzipPassword">解压包密码</param>
        /// <returns></returns>
        public static int Unzip(string zipedFile, string unzipDirectory, TargetExistsDoMode tedMode, string unzipPassword = null)
        {

            // Return codes: -1 for blank paths, -2 for a missing archive, -4 when the target
            // directory exists in Stop mode. On success the number of files written is returned,
            // and directory entries are not counted.
            if (string.IsNullOrWhiteSpace(zipedFile) || string.IsNullOrWhiteSpace(unzipDirectory))
            {
                return -1;
            }
            if (!File.Exists(zipedFile))
            {
                return -2;
            }
            // SaveAs swaps an existing target directory for a new sibling such as out - (1),
            // created here; any other mode extracts into the existing directory.
            if (Directory.Exists(unzipDirectory))
            {
                if (tedMode == TargetExistsDoMode.Stop)
                {
                    return -4;
                }
                else if (tedMode == TargetExistsDoMode.SaveAs)
                {
                    unzipDirectory = ZipFileHelper.GetSaveAsDirectoryName(unzipDirectory);
                    Directory.CreateDirectory(unzipDirectory);
                }
            }
            else
            {
                Directory.CreateDirectory(unzipDirectory);
            }


            var n = 0;
            // 条目路径（..、根路径）不能超出解压目录
            string unzipRoot = Path.GetFullPath(unzipDirectory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            using (FileStream zipedStream = File.Open(zipedFile, FileMode.Open, FileAccess.Read))
            {
                using (ZipInputStream zipStream = new ZipInputStream(zipedStream))
                {
                    zipStream.Password = unzipPassword;
                    ZipEntry entry = null;
                    while ((entry = zipStream.GetNextEntry()) != null)
                    {
                        // For a file entry a.txt, GetDirectoryName returns an empty string, so
                        // directoryName is the target itself; for a directory entry sub/ it
                        // returns sub, which is how directory entries get created.
                        string directoryName = Path.Combine(unzipDirectory, Path.GetDirectoryName(entry.Name));
                        string filePath = Path.Combine(unzipDirectory, entry.Name);
                        // Each entry's full path must start with unzipRoot before anything is
                        // written for it. With target C:\out, an entry ../x.txt resolves to
                        // C:\x.txt and ends the whole extraction with InvalidNameException,
                        // leaving entries already written in place. The comparison is ordinal and
                        // therefore case-sensitive.
                        if (!Path.GetFullPath(filePath).StartsWith(unzipRoot, StringComparison.Ordinal))
                        {
                            throw new ICSharpCode.SharpZipLib.Core.InvalidNameException("压缩包条目路径超出解压目录：" + entry.Name);
                        }
                        if (entry.IsDirectory)
                        {
                            Directory.CreateDirectory(directoryName);
                        }
                        else
                        {
                            // 压缩包可以不含文件夹条目
                            Directory.CreateDirectory(directoryName);
                            // Cover overwrites existing files through FileMode.Create. Every other
                            // mode writes a clashing file under a free "name - (n)" path instead.
                            if (tedMode != TargetExistsDoMode.Cover && File.Exists(filePath))
                            {
                                filePath = ZipFileHelper.GetSaveAsFileName(filePath);
                            }
                            using (FileStream fs = File.Open(filePath, FileMode.Create, FileAccess.ReadWrite))
                            {
                                // ZipInputStream ends reads at the current entry's boundary, so
                                // CopyTo writes only this entry's data.
                                zipStream.CopyTo(fs);
                                fs.Flush();
                                // Only files written are counted; directory entries never
                                // increment n.
                                n++;
                            }
                        }
                    }
                }
            }
            return n;
        }
    }
}
