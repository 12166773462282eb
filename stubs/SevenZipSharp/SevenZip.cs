// Stand-in for SevenZipSharp (namespace SevenZip), which drives the native 7z.dll that is not available here:
// SevenZipCompressor, SevenZipExtractor, OutArchiveFormat and CompressionLevel, with only the members that
// Curtain.Framework.Zip.SevenZipSharpHelper calls. Zip, GZip, BZip2 and Tar are handed on to SharpZipLib,
// 7z and XZ to Debian's `7z` command (package p7zip-full). The extractor finds the format from the archive's signature.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;

namespace SevenZip
{
    /// <summary>Archive formats that can be written.</summary>
    public enum OutArchiveFormat
    {
        SevenZip,
        Zip,
        GZip,
        BZip2,
        Tar,
        XZ
    }

    /// <summary>Compression levels.</summary>
    public enum CompressionLevel
    {
        None,
        Fast,
        Low,
        Normal,
        High,
        Ultra
    }

    /// <summary>Writes archives.</summary>
    public class SevenZipCompressor
    {
        // CompressionLevel -> 7-Zip's -mx level (also the zip/gzip level, and the bzip2 block size).
        private static readonly int[] Levels = { 0, 1, 3, 5, 7, 9 };

        public OutArchiveFormat ArchiveFormat { get; set; } = OutArchiveFormat.SevenZip;

        public CompressionLevel CompressionLevel { get; set; } = CompressionLevel.Normal;

        /// <summary>Path of 7z.dll: not needed here, the `7z` command is taken from PATH.</summary>
        public static void SetLibraryPath(string libraryPath)
        {
        }

        /// <summary>Compresses a stream as one entry into outStream.</summary>
        public void CompressStream(Stream inStream, Stream outStream, string password)
        {
            string temp = SevenZipCommand.CreateTempDirectory();
            try
            {
                string file = Path.Combine(temp, "data");
                using (FileStream fs = File.Create(file))
                {
                    inStream.CopyTo(fs);
                }
                Compress(new[] { new KeyValuePair<string, string>("data", file) }, outStream, password);
            }
            finally
            {
                Directory.Delete(temp, true);
            }
        }

        public void CompressFiles(string archiveName, params string[] fileFullNames)
        {
            CompressFilesEncrypted(archiveName, null, fileFullNames);
        }

        public void CompressFilesEncrypted(string archiveName, string password, params string[] fileFullNames)
        {
            CompressTo(archiveName, fileFullNames.Select(f => new KeyValuePair<string, string>(Path.GetFileName(f), f)).ToList(), password);
        }

        /// <summary>Compresses the contents of a directory (paths relative to it).</summary>
        public void CompressDirectory(string directory, string archiveName, string password)
        {
            var items = new List<KeyValuePair<string, string>>();
            AddDirectory(items, directory, "");
            CompressTo(archiveName, items, password);
        }

        private static void AddDirectory(List<KeyValuePair<string, string>> items, string directory, string prefix)
        {
            foreach (string dir in Directory.GetDirectories(directory))
            {
                string name = prefix + Path.GetFileName(dir);
                items.Add(new KeyValuePair<string, string>(name, dir));
                AddDirectory(items, dir, name + "/");
            }
            foreach (string file in Directory.GetFiles(directory))
            {
                items.Add(new KeyValuePair<string, string>(prefix + Path.GetFileName(file), file));
            }
        }

        private void CompressTo(string archiveName, IList<KeyValuePair<string, string>> items, string password)
        {
            using (FileStream fs = File.Create(archiveName))
            {
                Compress(items, fs, password);
            }
        }

        // items: entry name -> file or directory path, directories before their contents
        private void Compress(IList<KeyValuePair<string, string>> items, Stream outStream, string password)
        {
            int level = Levels[(int)CompressionLevel];
            if (string.IsNullOrEmpty(password))
            {
                password = null;
            }
            switch (ArchiveFormat)
            {
                case OutArchiveFormat.Zip:
                    using (var zip = new ZipOutputStream(outStream) { IsStreamOwner = false, Password = password })
                    {
                        zip.SetLevel(level);
                        foreach (var item in items)
                        {
                            zip.PutNextEntry(new ZipEntry(Directory.Exists(item.Value) ? item.Key + "/" : item.Key));
                            CopyFile(item.Value, zip);
                        }
                    }
                    break;
                case OutArchiveFormat.Tar:
                    using (var tar = new TarOutputStream(outStream, Encoding.UTF8) { IsStreamOwner = false })
                    {
                        foreach (var item in items)
                        {
                            TarEntry entry = TarEntry.CreateEntryFromFile(item.Value);
                            entry.Name = Directory.Exists(item.Value) ? item.Key + "/" : item.Key;
                            tar.PutNextEntry(entry);
                            CopyFile(item.Value, tar);
                            tar.CloseEntry();
                        }
                    }
                    break;
                case OutArchiveFormat.GZip:
                    using (var gzip = new GZipOutputStream(outStream) { IsStreamOwner = false, FileName = SingleFile(items).Key })
                    {
                        gzip.SetLevel(level);
                        CopyFile(items[0].Value, gzip);
                    }
                    break;
                case OutArchiveFormat.BZip2:
                    using (var bzip2 = new BZip2OutputStream(outStream, Math.Max(level, 1)) { IsStreamOwner = false })
                    {
                        CopyFile(SingleFile(items).Value, bzip2);
                    }
                    break;
                default:
                    // 7z writes archives to files only: stage the entries and the archive in a temporary folder
                    string temp = SevenZipCommand.CreateTempDirectory();
                    try
                    {
                        string input = Directory.CreateDirectory(Path.Combine(temp, "in")).FullName;
                        foreach (var item in items)
                        {
                            if (Directory.Exists(item.Value))
                            {
                                Directory.CreateDirectory(Path.Combine(input, item.Key));
                            }
                            else
                            {
                                File.Copy(item.Value, Path.Combine(input, item.Key));
                            }
                        }
                        string type = ArchiveFormat == OutArchiveFormat.XZ ? "xz" : "7z";
                        string archive = Path.Combine(temp, "out." + type);
                        SevenZipCommand.Run(input, "a", "-t" + type, "-mx=" + level, password == null ? null : "-p" + password, archive, "*");
                        using (FileStream fs = File.OpenRead(archive))
                        {
                            fs.CopyTo(outStream);
                        }
                    }
                    finally
                    {
                        Directory.Delete(temp, true);
                    }
                    break;
            }
        }

        private KeyValuePair<string, string> SingleFile(IList<KeyValuePair<string, string>> items)
        {
            if (items.Count != 1 || !File.Exists(items[0].Value))
            {
                throw new NotSupportedException(ArchiveFormat + " holds exactly one file.");
            }
            return items[0];
        }

        private static void CopyFile(string path, Stream target)
        {
            if (File.Exists(path))
            {
                using (FileStream fs = File.OpenRead(path))
                {
                    fs.CopyTo(target);
                }
            }
        }
    }

    /// <summary>Runs Debian's `7z` command (p7zip-full).</summary>
    internal static class SevenZipCommand
    {
        internal static string CreateTempDirectory()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "SevenZipSharp-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        /// <summary>Runs 7z with the given arguments (null ones left out) and returns its standard output.</summary>
        internal static string Run(string workingDirectory, params string[] arguments)
        {
            var info = new ProcessStartInfo("7z", string.Join(" ", arguments.Where(a => a != null).Select(a => "\"" + a.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"")))
            {
                WorkingDirectory = workingDirectory,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process process = Process.Start(info))
            {
                // no console input: a missing password fails instead of waiting for one
                process.StandardInput.Close();
                var error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new IOException("7z " + arguments[0] + " failed (" + process.ExitCode + "): " + error.Result + output);
                }
                return output;
            }
        }
    }

    /// <summary>Reads archives.</summary>
    public sealed class SevenZipExtractor : IDisposable
    {
        private readonly Stream _archive;
        private readonly string _fileName;
        private readonly string _password;

        public SevenZipExtractor(Stream archiveStream) : this(archiveStream, null)
        {
        }

        public SevenZipExtractor(Stream archiveStream, string password)
        {
            _archive = archiveStream;
            _password = string.IsNullOrEmpty(password) ? null : password;
        }

        public SevenZipExtractor(string archiveFullName) : this(archiveFullName, null)
        {
        }

        public SevenZipExtractor(string archiveFullName, string password) : this(File.OpenRead(archiveFullName), password)
        {
            _fileName = archiveFullName;
        }

        /// <summary>Writes the entry at index (archive order) to stream.</summary>
        public void ExtractFile(int index, Stream stream)
        {
            foreach (var entry in Entries())
            {
                if (index-- == 0)
                {
                    entry.Value?.CopyTo(stream);
                    return;
                }
            }
            throw new ArgumentOutOfRangeException(nameof(index));
        }

        /// <summary>Extracts all entries into directory, overwriting files there.</summary>
        public void ExtractArchive(string directory)
        {
            string root = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            foreach (var entry in Entries())
            {
                string path = Path.Combine(directory, entry.Key);
                if (!(Path.GetFullPath(path) + Path.DirectorySeparatorChar).StartsWith(root, StringComparison.Ordinal))
                {
                    throw new IOException("Entry outside the target directory: " + entry.Key);
                }
                if (entry.Value == null)
                {
                    Directory.CreateDirectory(path);
                    continue;
                }
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                using (FileStream fs = File.Create(path))
                {
                    entry.Value.CopyTo(fs);
                }
            }
        }

        public void Dispose()
        {
            if (_fileName != null)
            {
                _archive.Dispose();
            }
        }

        // entries in archive order: name -> content (null for a directory)
        private IEnumerable<KeyValuePair<string, Stream>> Entries()
        {
            string baseName = _fileName == null ? "data" : Path.GetFileNameWithoutExtension(_fileName);
            switch (Detect())
            {
                case OutArchiveFormat.Zip:
                    using (var zip = new ZipInputStream(_archive) { IsStreamOwner = false, Password = _password })
                    {
                        ZipEntry entry;
                        while ((entry = zip.GetNextEntry()) != null)
                        {
                            yield return new KeyValuePair<string, Stream>(entry.Name.TrimEnd('/'), entry.IsDirectory ? null : zip);
                        }
                    }
                    break;
                case OutArchiveFormat.Tar:
                    using (var tar = new TarInputStream(_archive, Encoding.UTF8) { IsStreamOwner = false })
                    {
                        TarEntry entry;
                        while ((entry = tar.GetNextEntry()) != null)
                        {
                            yield return new KeyValuePair<string, Stream>(entry.Name.TrimEnd('/'), entry.IsDirectory ? null : tar);
                        }
                    }
                    break;
                case OutArchiveFormat.GZip:
                    using (var gzip = new GZipInputStream(_archive) { IsStreamOwner = false })
                    {
                        var data = new MemoryStream();
                        gzip.CopyTo(data);
                        data.Position = 0;
                        string name = gzip.GetFilename();
                        yield return new KeyValuePair<string, Stream>(string.IsNullOrEmpty(name) ? baseName : name, data);
                    }
                    break;
                case OutArchiveFormat.BZip2:
                    using (var bzip2 = new BZip2InputStream(_archive) { IsStreamOwner = false })
                    {
                        yield return new KeyValuePair<string, Stream>(baseName, bzip2);
                    }
                    break;
                default:
                    // 7z reads archives from files only
                    string temp = SevenZipCommand.CreateTempDirectory();
                    try
                    {
                        string archive = _fileName;
                        if (archive == null)
                        {
                            archive = Path.Combine(temp, "data");
                            using (FileStream fs = File.Create(archive))
                            {
                                _archive.CopyTo(fs);
                            }
                        }
                        string output = Path.Combine(temp, "out");
                        string password = "-p" + _password;
                        SevenZipCommand.Run(temp, "x", "-y", password, "-o" + output, Path.GetFullPath(archive));
                        var names = SevenZipCommand.Run(temp, "l", "-slt", "-ba", password, Path.GetFullPath(archive))
                            .Split('\n').Where(l => l.StartsWith("Path = ")).Select(l => l.Substring(7).TrimEnd('\r')).ToList();
                        if (names.Count == 0)
                        {
                            // xz stores no name: 7z names the one entry after the archive
                            names.AddRange(Directory.GetFileSystemEntries(output).Select(Path.GetFileName));
                        }
                        foreach (string name in names)
                        {
                            string path = Path.Combine(output, name);
                            if (Directory.Exists(path))
                            {
                                yield return new KeyValuePair<string, Stream>(name, null);
                                continue;
                            }
                            using (FileStream fs = File.OpenRead(path))
                            {
                                yield return new KeyValuePair<string, Stream>(name, fs);
                            }
                        }
                    }
                    finally
                    {
                        Directory.Delete(temp, true);
                    }
                    break;
            }
        }

        private OutArchiveFormat Detect()
        {
            long start = _archive.Position;
            var head = new byte[262];
            int length = 0, read;
            while (length < head.Length && (read = _archive.Read(head, length, head.Length - length)) > 0)
            {
                length += read;
            }
            _archive.Position = start;
            if (head[0] == 0x37 && head[1] == 0x7A && head[2] == 0xBC && head[3] == 0xAF)
            {
                return OutArchiveFormat.SevenZip;
            }
            if (head[0] == 0xFD && head[1] == 0x37 && head[2] == 0x7A && head[3] == 0x58)
            {
                return OutArchiveFormat.XZ;
            }
            if (head[0] == 0x50 && head[1] == 0x4B)
            {
                return OutArchiveFormat.Zip;
            }
            if (head[0] == 0x1F && head[1] == 0x8B)
            {
                return OutArchiveFormat.GZip;
            }
            if (head[0] == 0x42 && head[1] == 0x5A && head[2] == 0x68)
            {
                return OutArchiveFormat.BZip2;
            }
            if (Encoding.ASCII.GetString(head, 257, 5) == "ustar")
            {
                return OutArchiveFormat.Tar;
            }
            throw new NotSupportedException("Not a known archive format.");
        }
    }
}
