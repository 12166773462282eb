/*
 * Compresses and extracts objects, byte arrays, streams, single files and directories through
 * SevenZipSharp's SevenZipCompressor and SevenZipExtractor. The in-memory overloads all funnel
 * into the two stream-to-stream methods. Objects are serialized by ZipFileHelper first, and byte
 * or stream inputs pass through MemoryStream buffers whose contents are returned with ToArray. The
 * path-based methods check their arguments and report problems as negative integer codes before
 * the library is touched, and return 0 once the library call comes back. The native library
 * location is static state in SevenZipSharp, set once through SetLibraryPath and used by every
 * compressor and extractor created afterwards.
 */
using System.IO;
using SevenZip;

namespace Curtain.Framework.Zip
{
    /// <summary>
    /// 使用SevenZip.dll程序集 的压缩解压提供程序。
    /// </summary>
    public class SevenZipSharpHelper
    {
        /// <summary>
        /// 系统调用的一些DLL库的存放路径，在SevenZipSharp中只需要一个7z.dll。
        /// </summary>
        /// <param name="libraryPath">一些DLL库的存放路径，在SevenZipSharp中只需要一个7z.dll。</param>
        public static void SetLibraryPath(string libraryPath)
        {
            // SetLibraryPath is a static call, so the path applies process-wide to every later
            // SevenZipCompressor and SevenZipExtractor, including those created by this class.
            SevenZipCompressor.SetLibraryPath(libraryPath);
        }
        /// <summary>
        /// 压缩指定对象为byte数组
        /// </summary>
        /// <param name="value">指定对象值</param>
        /// <param name="zipPassword">压缩密码</param>
        /// <param name="zipType">压缩类型</param>
        /// <param name="level">压缩等级</param>
        /// <returns></returns>
        public static byte[] Zip(object value, string zipPassword = null, SevenZipType zipType = SevenZipType.SevenZip, int level = 3)
        {
            // A null object yields null rather than an archive, so callers must null-check the
            // result.
            if (value == null)
            {
                return null;
            }
            using (MemoryStream inStream = new MemoryStream())
            {
                // The object is written with ZipFileHelper's serializer, so UnzipObject, which
                // uses the matching deserializer, is the way back.
                ZipFileHelper.Serialize(inStream, value);
                // Serializing leaves the position at the end of the written data; without
                // rewinding, the compressor would start reading at the end and archive nothing.
                inStream.Position = 0;
                using (MemoryStream outStream = new MemoryStream())
                {
                    Zip(inStream, outStream, zipPassword, zipType, level);
                    // ToArray copies the whole buffer regardless of the stream's current position,
                    // so the full archive is returned.
                    return outStream.ToArray();
                }
            }
        }

        /// <summary>
        /// 压缩byte数组
        /// </summary>
        /// <param name="bytes">待压缩的byte数组</param>
        /// <param name="zipPassword">压缩密码</param>
        /// <param name="zipType">压缩类型</param>
        /// <param name="level">压缩等级</param>
        /// <returns></returns>
        public static byte[] Zip(byte[] bytes, string zipPassword = null, SevenZipType zipType = SevenZipType.SevenZip, int level = 3)
        {
            // Empty input is treated like null: no archive is produced and null comes back.
            if (bytes == null || bytes.Length == 0)
            {
                return null;
            }
            using (MemoryStream inStream = new MemoryStream(bytes))
            {
                // A fresh MemoryStream over the array starts at position 0, so the stream overload
                // sees every byte.
                return Zip(inStream, zipPassword, zipType, level);
            }
        }
        /// <summary>
        /// 压缩输入流为byte数组
        /// </summary>
        /// <param name="inStream">待压缩的流</param>
        /// <param name="zipPassword">压缩密码</param>
        /// <param name="zipType">压缩类型</param>
        /// <param name="level">压缩等级</param>
        /// <returns></returns>
        public static byte[] Zip(Stream inStream, string zipPassword = null, SevenZipType zipType = SevenZipType.SevenZip, int level = 3)
        {
            // Unlike the byte overloads, an empty stream is not rejected here; only null returns
            // null.
            if (inStream == null)
            {
                return null;
            }
            using (MemoryStream memoryStream = new MemoryStream())
            {
                Zip(inStream, memoryStream, zipPassword, zipType, level);
                return memoryStream.ToArray();
            }

        }

        /// <summary>
        /// 压缩输入流写入到输出流
        /// </summary>
        /// <param name="inStream">待压缩的流</param>
        /// <param name="outStream">压缩后的输出流</param>
        /// <param name="zipPassword">压缩密码</param>
        /// <param name="zipType">压缩类型</param>
        /// <param name="level">压缩等级</param>
        public static void Zip(Stream inStream, Stream outStream,  string zipPassword = null, SevenZipType zipType = SevenZipType.SevenZip, int level = 3)
        {
            // The cast to OutArchiveFormat relies on SevenZipType's numeric values lining up with
            // SevenZipSharp's OutArchiveFormat members.
            var sz = new SevenZipCompressor
            {
                ArchiveFormat = (OutArchiveFormat)zipType,
                CompressionLevel = GetLevel(level)
            };
            // The password goes to CompressStream as given; unlike ZipFile, this path does not
            // branch on an empty password.
            sz.CompressStream(inStream, outStream, zipPassword);
        }

        /// <summary>
        /// Maps the caller's integer onto CompressionLevel. -1 means Normal, any other negative
        /// number is clamped to Fast, anything above 5 is clamped to Ultra, and 0 to 5 are cast
        /// directly. For example, -1 gives Normal, -7 gives Fast, 9 gives Ultra, and the default 3
        /// becomes (CompressionLevel)3.
        /// </summary>
        private static CompressionLevel GetLevel(int level)
        {
            return level == -1 ?
                CompressionLevel.Normal :
                level < 0 ? CompressionLevel.Fast
                : level > 5 ? CompressionLevel.Ultra : (CompressionLevel)level;
        }

        /// <summary>
        /// 压缩文件
        /// </summary>
        /// <param name="tozipFile">待压缩文件路径</param>
        /// <param name="zipedFile">压缩后的文件路径</param>
        /// <param name="tedMode">目标文件存在时的处理方式</param>
        /// <param name="zipPassword">压缩密码</param>
        /// <param name="zipType">压缩类型</param>
        /// <param name="level">压缩等级</param>
        public static int ZipFile(string tozipFile, string zipedFile, TargetExistsDoMode tedMode, string zipPassword = null,  SevenZipType zipType = SevenZipType.SevenZip, int level = 3)
        {
            // Return codes: -1 for a blank source or target path, -2 for a missing source file, -3
            // for a target without a file name, -4 when the target exists in Stop mode, and 0 on
            // success.
            if (string.IsNullOrWhiteSpace(tozipFile) || string.IsNullOrWhiteSpace(zipedFile))
            {
                return -1;
            }
            if (!File.Exists(tozipFile))
            {
                return -2;
            }
            // A target such as C:\out\ ends in a separator, so GetFileName returns an empty string
            // and the call is refused with -3.
            if (string.IsNullOrWhiteSpace(Path.GetFileName(zipedFile)))
            {
                return -3;
            }
            // In SaveAs mode the archive goes to the first free "name - (n).ext" sibling; in any
            // other mode the original target path is kept and handed to the compressor.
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

            var sz = new SevenZipCompressor
            {
                ArchiveFormat = (OutArchiveFormat)zipType,
                CompressionLevel = GetLevel(level)
            };
            // An empty or null password selects the unencrypted CompressFiles; otherwise
            // CompressFilesEncrypted receives the password.
            if (string.IsNullOrEmpty(zipPassword))
            {
                sz.CompressFiles(zipedFile, tozipFile);
            }
            else
            {
                sz.CompressFilesEncrypted(zipedFile, zipPassword, tozipFile);
            }

            // 0 is returned once the library call returns; exceptions from SevenZipSharp are not
            // caught and reach the caller.
            return 0;
        }

        /// <summary>
        /// 压缩一个目录
        /// </summary>
        /// <param name="tozipDirectory">待压缩目录路径</param>
        /// <param name="zipedFile">压缩后的文件路径</param>
        /// <param name="tedMode">目标文件存在时的处理方式</param>
        /// <param name="zipPassword">压缩密码</param>
        /// <param name="zipType">压缩类型</param>
        /// <param name="level">压缩等级</param>
        public static int ZipDirectory(string tozipDirectory, string zipedFile,
            TargetExistsDoMode tedMode, string zipPassword = null,
             SevenZipType zipType = SevenZipType.SevenZip, int level = 3)
        {

            // Same checks and return codes as ZipFile, with -2 meaning the source directory does
            // not exist.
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

            var sz = new SevenZipCompressor
            {
                ArchiveFormat = (OutArchiveFormat)zipType,
                CompressionLevel = GetLevel(level)
            };
            // The password is handed to CompressDirectory unchanged, whether it is null, empty or
            // set.
            sz.CompressDirectory(tozipDirectory, zipedFile, zipPassword);
            return 0;
        }

        /// <summary>
        /// 压缩文件或目录
        /// </summary>
        /// <param name="tozip">待压缩文件或者目录</param>
        /// <param name="zipedFile">压缩后的文件路径</param>
        /// <param name="tedMode">目标文件存在时的处理方式</param>
        /// <param name="zipPassword">压缩密码</param>
        /// <param name="zipType">压缩类型</param>
        /// <param name="level">压缩等级</param>
        public static int Zip(string tozip, string zipedFile, TargetExistsDoMode tedMode, string zipPassword = null,
            SevenZipType zipType = SevenZipType.SevenZip, int level = 3)
        {
            if (string.IsNullOrWhiteSpace(tozip) || string.IsNullOrWhiteSpace(zipedFile))
            {
                return -1;
            }
            // Directories are checked before files. A path that is neither an existing directory
            // nor an existing file returns -2, the same code the inner methods use for a missing
            // source.
            if (Directory.Exists(tozip))
            {
                return ZipDirectory(tozip, zipedFile, tedMode, zipPassword, zipType, level);
            }
            else if (File.Exists(tozip))
            {
                return ZipFile(tozip, zipedFile, tedMode, zipPassword, zipType, level);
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
            // Null or empty data gives null without creating an extractor.
            if (data == null || data.Length == 0)
            {
                return null;
            }

            using (MemoryStream inStream = new MemoryStream(data))
            {
                using (MemoryStream outStream = new MemoryStream())
                {
                    Unzip(inStream, outStream, unzipPassword);
                    // Unzip has already rewound outStream; the reset here guarantees the
                    // deserializer reads from the first byte.
                    outStream.Position = 0L;
                    // ZipFileHelper.Deserialize is the counterpart of the serializer used by
                    // Zip(object), so the two calls round-trip an object.
                    return ZipFileHelper.Deserialize(outStream);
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
            // Null or empty input returns null, not an empty array.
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
        /// 解压缩byte数组到指定输出流
        /// </summary>
        /// <param name="data">待解压缩的byte数组</param>
        /// <param name="outStream">解压后的输出流</param>
        /// <param name="unzipPassword">解压包密码</param>
        public static void Unzip(byte[] data, Stream outStream, string unzipPassword = null)
        {
            // Invalid input ends the call without writing anything to outStream.
            if (data == null || data.Length == 0 || outStream == null)
            {
                return;
            }
            using (MemoryStream inStream = new MemoryStream(data))
            {
                Unzip(inStream, outStream, unzipPassword);
            }
        }
        /// <summary>
        /// 解压缩输入流
        /// </summary>
        /// <param name="inStream">待解压缩的流</param>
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
        /// 解压缩流。流为压缩包的时候并且压缩包为多文件的时候用途不大，适用于单文件的压缩包，和压缩的非压缩包
        /// </summary>
        /// <param name="inStream">待解压缩的流</param>
        /// <param name="outStream">解压后的输出流</param>
        /// <param name="unzipPassword">解压包密码</param>
        public static void Unzip(Stream inStream, Stream outStream, string unzipPassword = null)
        {
            // The password decides which SevenZipExtractor constructor opens the stream. Only the
            // entry at index 0 is extracted, so every later entry of a multi-entry archive is
            // ignored.
            if (string.IsNullOrEmpty(unzipPassword))
            {
                using (SevenZipExtractor extractor = new SevenZipExtractor(inStream))
                {
                    extractor.ExtractFile(0, outStream);
                }
            }
            else
            {
                using (SevenZipExtractor extractor = new SevenZipExtractor(inStream, unzipPassword))
                {
                    extractor.ExtractFile(0, outStream);
                }
            }
            // Rewinding lets callers read the extracted data straight away; this requires
            // outStream to be seekable, because setting Position on a non-seekable stream throws.
            outStream.Position = 0;
        }

        /// <summary>
        /// 解压缩一个文件
        /// </summary>
        /// <param name="zipedFile">待解压缩的文件路径</param>
        /// <param name="unzipDirectory">解压缩目录路径</param>
        /// <param name="tedMode">目标文件存在时的处理方式</param>
        /// <param name="unzipPassword">解压包密码</param>
        public static int Unzip(string zipedFile, string unzipDirectory, TargetExistsDoMode tedMode, string unzipPassword = null)
        {
            // Return codes: -1 for blank paths, -2 for a missing archive file, -4 when the target
            // directory exists in Stop mode, and 0 on success; -3 is not used here.
            if (string.IsNullOrWhiteSpace(zipedFile) || string.IsNullOrWhiteSpace(unzipDirectory))
            {
                return -1;
            }
            if (!File.Exists(zipedFile))
            {
                return -2;
            }
            // In SaveAs mode an existing target directory is swapped for a new sibling such as out
            // - (1), created before extraction. In any other mode the archive is extracted into
            // the existing directory.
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
                // A missing target directory is created first so the extractor has somewhere to
                // write.
                Directory.CreateDirectory(unzipDirectory);
            }

            // The password picks the extractor constructor. ExtractArchive writes every entry of
            // the archive, not just the first one as the stream overloads do.
            if (string.IsNullOrEmpty(unzipPassword))
            {
                using (SevenZipExtractor extractor = new SevenZipExtractor(zipedFile))
                {
                    extractor.ExtractArchive(unzipDirectory);
                }
            }
            else
            {
                using (SevenZipExtractor extractor = new SevenZipExtractor(zipedFile, unzipPassword))
                {
                    extractor.ExtractArchive(unzipDirectory);
                }
            }

            return 0;
        }
    }
}
