using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Curtain.Log;
using Curtain.Windows;
using Xunit;

namespace Curtain.Tests.Core
{
    /// <summary>Logger files in a chosen folder, ComputerInformation and ApplicationInformation.</summary>
    public class LoggerAndSystemTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "curtain-core-logs-" + Guid.NewGuid().ToString("N"));
        private readonly string _date = DateTime.Now.ToString("yyyyMMdd");

        public void Dispose()
        {
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
        }

        [Fact]
        public void EachLevelGoesToItsFile()
        {
            var info = new LogInfo { Directory = _dir };
            Logger.Info("m-info", "coreLevels", info);
            Logger.Trace("m-trace", "coreLevels");
            Logger.Debug("m-debug", "coreLevels");
            Logger.Warn("m-warn", "coreLevels");
            Logger.Error(new InvalidOperationException("boom"), "m-error", "coreLevels");
            foreach (var level in new[] { "info", "trace", "debug", "warn", "error" })
            {
                var text = File.ReadAllText(Path.Combine(_dir, "coreLevels_" + level + "_" + _date + "_.log"));
                Assert.Contains("[" + level.ToUpper().PadRight(5) + "]", text);
                Assert.Contains("Message : m-" + level, text);
            }
            Assert.Contains("System.InvalidOperationException: boom", File.ReadAllText(Path.Combine(_dir, "coreLevels_error_" + _date + "_.log")));
            Logger.Dispose("coreLevels");
        }

        [Fact]
        public void OneFileLevelsFilterAndSubFolder()
        {
            var logger = Logger.CreateLogger("coreOne", new LogInfo
            {
                Directory = _dir, LevelOneFile = true, FileNameWithoutDate = true, FileSuffix = "s", Extension = "txt",
                Levels = LoggerLevel.Error | LoggerLevel.Warn, SubFolderFormat = "<name>-<date:yyyy>"
            });
            logger.OutputInfo("skipped");
            logger.OutputWarn("kept");
            logger.BeginTracking();
            logger.OutputWarn("tracked");
            logger.EndTracking();
            var text = File.ReadAllText(Path.Combine(_dir, "coreOne-" + DateTime.Now.Year, "coreOne_log_s.txt"));
            Assert.DoesNotContain("skipped", text);
            Assert.Contains("Message : kept", text);
            Assert.Contains("] tracked", text);
            logger.Dispose();
            Assert.False(Logger.Exists("coreOne"));

            // new named loggers from several threads at once: each one is kept, once
            var names = Enumerable.Range(0, 16000).Select(i => "coreMany" + i).ToArray();
            Action<Action<string>> atOnce = work =>
            {
                Exception error = null;
                var start = new Barrier(8);
                var threads = Enumerable.Range(0, 8).Select(t => new Thread(() =>
                {
                    start.SignalAndWait();
                    try { for (int i = t; i < names.Length; i += 8) work(names[i]); }
                    catch (Exception ex) { error = ex; }
                })).ToList();
                threads.ForEach(thread => thread.Start());
                threads.ForEach(thread => thread.Join());
                Assert.Null(error);
            };
            atOnce(name => Logger.CreateLogger(name));
            Assert.All(names, name => Assert.Same(Logger.GetLogger(name), Logger.CreateLogger(name)));
            atOnce(Logger.Dispose);
            Assert.DoesNotContain(names, Logger.Exists);
        }

        [Fact]
        public void ExpiredLogFilesAreDeleted()
        {
            Directory.CreateDirectory(_dir);
            var old = Path.Combine(_dir, "coreOld_info_20200101_.log");
            var other = Path.Combine(_dir, "other_info_20200101_.log");
            foreach (var file in new[] { old, other })
            {
                File.WriteAllText(file, "old");
                File.SetLastWriteTime(file, DateTime.Now.AddDays(-10));
            }
            Logger.Info("new", "coreOld", new LogInfo { Directory = _dir, FileExistDays = 3 });
            for (int i = 0; i < 50 && File.Exists(old); i++) Thread.Sleep(100);
            Assert.False(File.Exists(old));
            Assert.True(File.Exists(other));
            Assert.True(File.Exists(Path.Combine(_dir, "coreOld_info_" + _date + "_.log")));
            Logger.Dispose("coreOld");
        }

        [Fact]
        public void ComputerNameMacAndIp()
        {
            Assert.Equal(Environment.MachineName, ComputerInformation.Name);
            Assert.NotEmpty(ComputerInformation.AllMacAddress);
            Assert.NotEmpty(ComputerInformation.IP4Address);
            Assert.All(ComputerInformation.AllMacAddress, mac => Assert.Matches("^([0-9A-F]{2}:){5}[0-9A-F]{2}$", mac));
            Assert.All(ComputerInformation.GetMacAddress("-"), mac => Assert.Equal(17, mac.Length));
            Assert.All(ComputerInformation.IP4Address, ip => Assert.Equal(4, ip.Split('.').Length));
            Assert.NotEmpty(ComputerInformation.NetworkInterfaces);
        }

        [Fact]
        public void ApplicationPaths()
        {
            var assembly = typeof(Logger).Assembly;
            var dir = Path.GetDirectoryName(assembly.Location);
            Assert.Equal(dir + Path.DirectorySeparatorChar, assembly.GetAssemblyDirectory());
            Assert.Equal(dir, assembly.GetAssemblyDirectory(false));
            Assert.Equal(Path.Combine(dir, "x.ini"), assembly.GetAbsolutePath("x.ini"));
            Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "x.ini"), ApplicationInformation.GetAbsolutePath("x.ini"));
        }
    }
}
