using System;
using System.IO;
using Curtain.Helpers;
using Curtain.Windows;
using Xunit;

namespace Curtain.Tests.Core
{
    /// <summary>INI read/write through INIHelper / WindowsAPI (kernel32, on Mono the stubs/kernel32 stand-in).</summary>
    public class IniTests : IDisposable
    {
        private readonly string _path = Path.Combine(Path.GetTempPath(), "curtain-core-" + Guid.NewGuid().ToString("N") + ".ini");

        public void Dispose() => File.Delete(_path);

        [Fact]
        public void WriteThenReadBackWithDefaultForMissingKey()
        {
            var ini = INIHelper.Create(_path);
            Assert.True(ini.Write("db", "host", "127.0.0.1"));
            Assert.True(ini.Write("db", "port", "5432"));
            Assert.True(ini.Write("app", "name", "curtain"));
            Assert.True(ini.Write("db", "host", "localhost"));      // replace a key
            Assert.True(ini.Write("db", "user", "u1"));             // add a key to an existing section

            Assert.Equal("localhost", ini.Read("db", "host"));
            Assert.Equal("5432", INIHelper.Read("DB", "PORT", _path)); // names match without case
            Assert.Equal("u1", ini.Read("db", "user"));
            Assert.Equal("curtain", ini.Read("app", "name"));
            Assert.Null(ini.Read("db", "missing"));
            Assert.False(ini.TryRead("nosection", "host", out _));
            Assert.True(WindowsAPI.ReadINI("db", "missing", "fallback", out string value, 64, _path));
            Assert.Equal("fallback", value);
            Assert.Equal("[db]\r\nhost=localhost\r\nport=5432\r\nuser=u1\r\n[app]\r\nname=curtain\r\n", File.ReadAllText(_path));
        }

        [Theory]
        [InlineData(" padded value ")]
        [InlineData("中文值=a;b")]
        [InlineData("")]
        public void ValuesRoundTrip(string text)
        {
            Assert.True(INIHelper.Write("s", "k", text, _path));
            Assert.True(INIHelper.Write("s", "k2", "next", _path));
            Assert.Equal(text == "" ? null : text, INIHelper.Read("s", "k", _path));
            Assert.Equal("next", INIHelper.Read("s", "k2", _path));
        }

        [Fact]
        public void MissingFileOrPathGivesNullOrFalse()
        {
            Assert.Null(INIHelper.Read("s", "k", _path));
            Assert.Null(INIHelper.Create(" "));
            Assert.False(INIHelper.Write("s", "k", "v", ""));
        }

        [Fact]
        public void RelativePathIsUnderTheApplicationDirectory()
        {
            var name = Path.GetFileName(_path);
            var full = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
            try
            {
                Assert.True(INIHelper.Create(name).Write("s", "k", "v"));
                Assert.Equal("v", INIHelper.Read("s", "k", full));
            }
            finally { File.Delete(full); }
        }
    }
}
