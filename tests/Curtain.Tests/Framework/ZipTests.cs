using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Curtain.Framework.Zip;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Curtain.Tests.Framework
{
    /// <summary>SharpZipLibHelper and SevenZipSharpHelper (through stubs/SevenZipSharp): bytes, objects, streams, files, folders.</summary>
    public class ZipTests : IDisposable
    {
        private readonly string _root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "curtain-framework-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose() => Directory.Delete(_root, true);

        private string Write(string relativePath, string text)
        {
            string path = Path.Combine(_root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        private string Read(string relativePath) => File.ReadAllText(Path.Combine(_root, relativePath));

        // "relative path=content" of every file under a folder
        private static string[] Listing(string directory) => Directory.GetFiles(directory, "*", SearchOption.AllDirectories)
            .Select(f => f.Substring(directory.Length + 1) + "=" + File.ReadAllText(f)).OrderBy(s => s, StringComparer.Ordinal).ToArray();

        // a folder with a file, a file in a subfolder and an empty subfolder
        private string WriteTree()
        {
            Write("tree/top.txt", "top");
            Write("tree/sub/inner.txt", "inner");
            Directory.CreateDirectory(Path.Combine(_root, "tree/empty"));
            return Path.Combine(_root, "tree");
        }

        [Theory]
        [InlineData(null)]
        [InlineData("secret")]
        public void SharpZipBytesObjectAndStreams(string password)
        {
            byte[] bytes = Encoding.UTF8.GetBytes("curtain zip bytes");
            byte[] packed = SharpZipLibHelper.Zip(bytes, password);
            var list = new List<string> { "a", "b" };
            var packedStream = new MemoryStream();
            SharpZipLibHelper.Zip(new MemoryStream(bytes), packedStream, password);

            Assert.Equal(bytes, SharpZipLibHelper.Unzip(packed, password));
            Assert.Equal(list, SharpZipLibHelper.UnzipObject(SharpZipLibHelper.Zip((object)list, password), password));
            Assert.Equal(bytes, SharpZipLibHelper.Unzip(new MemoryStream(packedStream.ToArray()), password));
            if (password != null)
            {
                Assert.ThrowsAny<Exception>(() => SharpZipLibHelper.Unzip(packed, "wrong"));
            }
        }

        [Theory]
        [InlineData(null)]
        [InlineData("secret")]
        public void SharpZipFileAndFolder(string password)
        {
            string file = Write("a.txt", "file content");
            string tree = WriteTree();

            Assert.Equal(12, SharpZipLibHelper.Zip(file, Path.Combine(_root, "a.zip"), TargetExistsDoMode.Stop, password));
            Assert.Equal(0, SharpZipLibHelper.Zip(tree, Path.Combine(_root, "tree.zip"), TargetExistsDoMode.Stop, password));
            Assert.Equal(1, SharpZipLibHelper.Unzip(Path.Combine(_root, "a.zip"), Path.Combine(_root, "outA"), TargetExistsDoMode.Stop, password));
            Assert.Equal(2, SharpZipLibHelper.Unzip(Path.Combine(_root, "tree.zip"), Path.Combine(_root, "outT"), TargetExistsDoMode.Stop, password));

            Assert.Equal("file content", Read("outA/a.txt"));
            Assert.Equal(Listing(tree), Listing(Path.Combine(_root, "outT/tree")));
            Assert.True(Directory.Exists(Path.Combine(_root, "outT/tree/empty")));
            // the folder entries' local and central headers agree, as 7z and unzip require
            using (var zipFile = new ICSharpCode.SharpZipLib.Zip.ZipFile(Path.Combine(_root, "tree.zip")) { Password = password })
            {
                Assert.True(zipFile.TestArchive(true));
            }
        }

        [Theory]
        [InlineData(SevenZipType.SevenZip, null)]
        [InlineData(SevenZipType.SevenZip, "secret")]
        [InlineData(SevenZipType.Zip, null)]
        [InlineData(SevenZipType.Zip, "secret")]
        [InlineData(SevenZipType.GZip, null)]
        [InlineData(SevenZipType.BZip2, null)]
        [InlineData(SevenZipType.Tar, null)]
        [InlineData(SevenZipType.XZ, null)]
        public void SevenZipBytesObjectAndStreams(SevenZipType type, string password)
        {
            byte[] bytes = Encoding.UTF8.GetBytes("curtain 7-zip bytes " + type);
            byte[] packed = SevenZipSharpHelper.Zip(bytes, password, type);
            var list = new List<string> { "a", "b" };

            Assert.NotEqual(bytes, packed);
            Assert.Equal(bytes, SevenZipSharpHelper.Unzip(packed, password));
            Assert.Equal(list, SevenZipSharpHelper.UnzipObject(SevenZipSharpHelper.Zip((object)list, password, type), password));
            if (password != null)
            {
                Assert.ThrowsAny<Exception>(() => SevenZipSharpHelper.Unzip(packed, "wrong"));
            }
        }

        [Theory]
        [InlineData(SevenZipType.SevenZip, "7z", @"se\\cret\")] // backslashes, one at the end
        [InlineData(SevenZipType.Zip, "zip", "secret")]
        [InlineData(SevenZipType.GZip, "gz", null)]
        [InlineData(SevenZipType.BZip2, "bz2", null)]
        [InlineData(SevenZipType.Tar, "tar", null)]
        [InlineData(SevenZipType.XZ, "xz", null)]
        public void SevenZipFile(SevenZipType type, string extension, string password)
        {
            string file = Write("a.txt", "file for " + type);
            string archive = Path.Combine(_root, "a.txt." + extension);

            Assert.Equal(0, SevenZipSharpHelper.Zip(file, archive, TargetExistsDoMode.Stop, password, type));
            Assert.Equal(0, SevenZipSharpHelper.Unzip(archive, Path.Combine(_root, "out"), TargetExistsDoMode.Stop, password));

            Assert.Equal(new[] { "a.txt=file for " + type }, Listing(Path.Combine(_root, "out")));
        }

        [Theory]
        [InlineData(SevenZipType.SevenZip, "secret")]
        [InlineData(SevenZipType.Zip, "secret")]
        [InlineData(SevenZipType.Tar, null)]
        public void SevenZipFolder(SevenZipType type, string password)
        {
            string tree = WriteTree();
            string archive = Path.Combine(_root, "tree.arc");

            Assert.Equal(0, SevenZipSharpHelper.Zip(tree, archive, TargetExistsDoMode.Stop, password, type));
            Assert.Equal(0, SevenZipSharpHelper.Unzip(archive, Path.Combine(_root, "out"), TargetExistsDoMode.Stop, password));

            Assert.Equal(Listing(tree), Listing(Path.Combine(_root, "out")));
            Assert.True(Directory.Exists(Path.Combine(_root, "out/empty")));
        }

        [Fact]
        public void SharpZipUnzipMakesMissingFoldersAndKeepsEntriesInside()
        {
            // an archive of file entries only, each holding its own name
            Func<string, string[], string> zipOf = (name, entries) =>
            {
                string path = Path.Combine(_root, name);
                using (var zip = new ZipOutputStream(File.Create(path)))
                    foreach (string entry in entries)
                    {
                        zip.PutNextEntry(new ZipEntry(entry));
                        zip.Write(Encoding.UTF8.GetBytes(entry), 0, Encoding.UTF8.GetByteCount(entry));
                    }
                return path;
            };
            string outDir = Path.Combine(_root, "out");
            Assert.Equal(2, SharpZipLibHelper.Unzip(zipOf("plain.zip", new[] { "top.txt", "sub/deep/a.txt" }), outDir, TargetExistsDoMode.Cover));
            Assert.Equal(new[] { "sub/deep/a.txt=sub/deep/a.txt", "top.txt=top.txt" }, Listing(outDir));

            Assert.Throws<InvalidNameException>(() => SharpZipLibHelper.Unzip(zipOf("climb.zip", new[] { "../evil.txt" }), outDir, TargetExistsDoMode.Cover));
            Assert.False(File.Exists(Path.Combine(_root, "evil.txt")));
        }

        // target archive "a.zip" and target file "out/a.txt" exist already
        [Theory]
        [InlineData(false, TargetExistsDoMode.Stop, -4, null, -4, null)]
        [InlineData(false, TargetExistsDoMode.Cover, 11, "a.zip", 1, "out/a.txt")]
        [InlineData(false, TargetExistsDoMode.SaveAs, 11, "a - (1).zip", 1, "out - (1)/a.txt")]
        [InlineData(true, TargetExistsDoMode.Stop, -4, null, -4, null)]
        [InlineData(true, TargetExistsDoMode.Cover, 0, "a.zip", 0, "out/a.txt")]
        [InlineData(true, TargetExistsDoMode.SaveAs, 0, "a - (1).zip", 0, "out - (1)/a.txt")]
        public void TargetExistsModes(bool sevenZip, TargetExistsDoMode mode, int zipResult, string newArchive, int unzipResult, string newFile)
        {
            string source = Write("a.txt", "new content");
            string archive = Write("a.zip", "old");
            string outDir = Path.Combine(_root, "out");
            Write("out/a.txt", "old content, longer than the new");
            string fresh = Path.Combine(_root, "fresh.zip");
            Func<string, string, int> zip = (from, to) => sevenZip ? SevenZipSharpHelper.ZipFile(from, to, mode, null, SevenZipType.Zip) : SharpZipLibHelper.ZipFile(from, to, mode);
            Func<string, int> unzip = from => sevenZip ? SevenZipSharpHelper.Unzip(from, outDir, mode) : SharpZipLibHelper.Unzip(from, outDir, mode);
            zip(source, fresh);

            Assert.Equal(zipResult, zip(source, archive));
            Assert.Equal(unzipResult, unzip(fresh));

            if (newArchive != null)
            {
                Assert.Equal("new content", Encoding.UTF8.GetString(SharpZipLibHelper.Unzip(File.ReadAllBytes(Path.Combine(_root, newArchive)))));
            }
            if (newArchive != "a.zip")
            {
                Assert.Equal("old", Read("a.zip"));
            }
            if (newFile != null)
            {
                Assert.Equal("new content", Read(newFile));
            }
            Assert.Equal(newFile == "out/a.txt" ? new[] { "a.txt=new content" } : new[] { "a.txt=old content, longer than the new" }, Listing(outDir));
        }

        [Fact]
        public void ErrorCodes()
        {
            string missing = Path.Combine(_root, "missing");
            string file = Write("a.txt", "x");

            Assert.Equal(-1, SharpZipLibHelper.Zip(null, missing, TargetExistsDoMode.Stop));
            Assert.Equal(-2, SharpZipLibHelper.Zip(missing, missing + ".zip", TargetExistsDoMode.Stop));
            Assert.Equal(-3, SharpZipLibHelper.ZipFile(file, _root + "/", TargetExistsDoMode.Stop));
            Assert.Equal(-2, SharpZipLibHelper.Unzip(missing, _root, TargetExistsDoMode.Stop));
            Assert.Equal(-1, SevenZipSharpHelper.Zip(null, missing, TargetExistsDoMode.Stop));
            Assert.Equal(-2, SevenZipSharpHelper.Zip(missing, missing + ".7z", TargetExistsDoMode.Stop));
            Assert.Equal(-3, SevenZipSharpHelper.ZipFile(file, _root + "/", TargetExistsDoMode.Stop));
            Assert.Equal(-2, SevenZipSharpHelper.Unzip(missing, _root, TargetExistsDoMode.Stop));
        }
    }
}
