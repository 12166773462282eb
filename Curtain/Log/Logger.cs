/*
 * Provides named file loggers that write formatted entries per level. Named loggers live in a
 * static registry keyed by name, and a lazily created default logger is kept outside that
 * registry. Static helpers such as Info or Error resolve a logger through CreateLogger, which may
 * apply a LogInfo, then call the private instance Output. Output filters by Levels, builds the
 * file path and entry text, and hands them to OutputLog under a per-instance lock. OutputLog
 * creates folders, rolls files over by size, queues expired-file cleanup on the thread pool, and
 * appends the text. BeginTracking and EndTracking switch a per-logger counter so the entries
 * between them share one header and one closing spacer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace Curtain.Log
{
    /// <summary>
    /// 日志类
    /// </summary>
    public class Logger : IDisposable
    {
        /// <summary>
        /// Indexed by the levelIndex chosen in Output (0 error, 1 warn, 2 debug, 3 trace, 4 info).
        /// Both arrays must keep this order so the prefix and the file name match the level.
        /// </summary>
        private static readonly string[] Codes = { "[ERROR] ", "[WARN ] ", "[DEBUG] ", "[TRACE] ", "[INFO ] " };
        private static readonly string[] CodeNames = { "error", "warn", "debug", "trace", "info" };
        private const string Spacer = "-------------------------";
        private const string DefaultLoggerName = "delog";

        /// <summary>
        /// Registry of named loggers, created on the first CreateLogger call for a non-default name
        /// and always read or changed under LoggersLock. The default logger is never stored here.
        /// </summary>
        private static Dictionary<string, Logger> Loggers = null;
        private static readonly object LoggersLock = new object();
        private static string _defaultLogDirectory = null;
        private static Logger _defaultLogger = null;
        /// <summary>
        /// Read by each new instance's field initializer, so changing DefaultFileExistDays only
        /// affects loggers created afterwards.
        /// </summary>
        private static int _defaultFileExistDays = 60;

        private int _fileExistDays = _defaultFileExistDays;
        private int _fileMaxSize = 10;
        /// <summary>
        /// Byte form of _fileMaxSize, kept in step by the FileMaxSize setter: 10 * 1024 * 1024 =
        /// 10485760 bytes. A value of 0 turns size rollover off in OutputLog.
        /// </summary>
        private long _fileMaxSizeB = 10 * 1024 * 1024;/* 10M */
        private LoggerLevel _levels;
        /// <summary>
        /// Tracking state. 0 is normal mode with a full block per entry, and 1 means BeginTracking
        /// was just called so the next entry writes the tracking header. 2 and above count entries
        /// inside tracking, and -1 is set only during EndTracking's closing write.
        /// </summary>
        private int _output_count = 0;
        /// <summary>
        /// Captured from the static defaults at construction, so later changes to
        /// DefaultLogDirectory or DefaultLogEextension don't move existing loggers.
        /// </summary>
        private string _directory = DefaultLogDirectory;
        private string _extension = DefaultLogEextension;

        /// <summary>
        /// 日志框格式
        /// </summary>
        public SpacerType SpacerType { get; set; } = SpacerType.Both;

        /// <summary>
        /// 默认的日志存储文件夹存在的天数，小于0为一直保存
        /// 默认：60天
        /// </summary>
        public static int DefaultFileExistDays {
            get => _defaultFileExistDays;
            set {
                // Non-positive values are stored as 0. OutputLog only queues cleanup when the days
                // value is above 0, so 0 keeps files indefinitely.
                if (value > 0) {
                    _defaultFileExistDays = value;
                } else {
                    _defaultFileExistDays = 0;
                }
            }
        }

        /// <summary>
        /// 默认日志根路径，默认为当前应用程序的路径
        /// </summary>
        public static string DefaultLogRoot { get; set; } = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// 默认日志存储文件夹名称，默认：Logs
        /// </summary>
        public static string DefaultLogDirectory {
            get => _defaultLogDirectory;
            set {
                if (string.IsNullOrWhiteSpace(value)) { return; }
                // A colon after the first character is taken as an absolute path with a drive,
                // such as D:\App\Logs. The root then becomes the parent folder of that path.
                if (value.IndexOf(':') > 0) {
                    _defaultLogDirectory = value;
                    // With a trailing separator GetDirectoryName only strips the separator, so it
                    // is applied twice: D:\App\Logs\ gives D:\App\Logs and then D:\App. When there
                    // is no parent, as for D:\, the drive root is used.
                    if (value.EndsWith(@"\")) {
                        DefaultLogRoot =
                            Path.GetDirectoryName(Path.GetDirectoryName(value))
                            ?? Path.GetPathRoot(value);
                    } else {
                        DefaultLogRoot =
                            Path.GetDirectoryName(value)
                            ?? Path.GetPathRoot(value);
                    }
                } else {
                    // Relative names are combined with the current DefaultLogRoot, and the root
                    // itself is left unchanged.
                    _defaultLogDirectory = Path.Combine(DefaultLogRoot, value);
                }
            }
        }

        /// <summary>
        /// 默认日志文件的扩展名，默认:.log
        /// </summary>
        public static string DefaultLogEextension { get; set; } = ".log";

        /// <summary>
        /// 默认的在控制台输出记录的日志级别
        /// </summary>
        public static LoggerLevel LoggerLevels { get; set; } = LoggerLevel.ALL;

        static Logger()
        {
            // This is set here rather than in a field initializer because DefaultLogRoot's
            // initializer is declared later, and static initializers run in text order. The static
            // constructor runs after all of them, so DefaultLogRoot is already set.
            _defaultLogDirectory = Path.Combine(DefaultLogRoot, "Logs");
        }

        /// <summary>
        /// 静态默认日志对象
        /// </summary>
        public static Logger DefaultLogger {
            get {
                // Created on first access with the fixed default name. It is not added to Loggers,
                // so Dispose never removes it.
                if (_defaultLogger == null) {
                    _defaultLogger = new Logger { Name = DefaultLoggerName };
                }
                return _defaultLogger;
            }
        }

        /// <summary>
        /// 日志名
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// 日志文件夹的子文件夹的命名格式，
        /// 可以使用 [name, date, prefix, suffix] : &lt;date:yyyy-MM-dd&gt;
        /// </summary>
        public string SubFolderFormat { get; set; }
        /// <summary>
        /// 此日志对象的日志级别
        /// </summary>
        public LoggerLevel Levels {
            get {
                // An unset (0) level set falls back to the static LoggerLevels, which is read on
                // every call, so assigning 0 restores that fallback.
                if (_levels == 0) {
                    return LoggerLevels;
                } else {
                    return _levels;
                }
            }
            set {
                _levels = value;
            }
        }

        /// <summary>
        /// 日志文件存储的目录，相对路径则基于 Root 路径
        /// </summary>
        public string Directory {
            get => _directory;
            set {
                if (string.IsNullOrWhiteSpace(value)) { return; }
                // Uses the same absolute-path test as DefaultLogDirectory. A relative value is
                // resolved against DefaultLogRoot when it is set, not at write time.
                if (value.IndexOf(':') > 0) {
                    _directory = value;
                } else {
                    _directory = Path.Combine(DefaultLogRoot, value);
                }
            }
        }

        /// <summary>
        /// 日志文件的扩展名
        /// </summary>
        public string Extension {
            get => _extension;
            set {
                if (string.IsNullOrWhiteSpace(value)) { return; }
                // A missing dot is added, so "txt" becomes ".txt".
                if (value[0] != '.') {
                    _extension = "." + value;
                } else {
                    _extension = value;
                }
            }
        }

        /// <summary>
        /// 日志文件名称的前缀
        /// </summary>
        public string FilePrefix { get; set; }

        /// <summary>
        /// 日志文件名称的后缀
        /// </summary>
        public string FileSuffix { get; set; }

        /// <summary>
        /// 所有级别的日志写到同一个文件中
        /// </summary>
        public bool LevelOneFile { get; set; }

        /// <summary>
        /// 不使用日期作为文件名
        /// </summary>
        public bool FileNameWithoutDate { get; set; }

        /// <summary>
        /// 日志文件存在的时间 指 days=60 表示60天都存在,小于0表示一直存在
        /// </summary>
        public int FileExistDays {
            get => _fileExistDays;
            set {
                // Negative values are normalized to -1. Both -1 and 0 stop cleanup because
                // OutputLog requires a value above 0.
                if (value >= 0) {
                    _fileExistDays = value;
                } else {
                    _fileExistDays = -1;
                }
            }
        }

        /// <summary>
        /// 日志文件最大值 M,为0关闭
        /// </summary>
        public int FileMaxSize {
            get => _fileMaxSize;
            set {
                // The multiplication is done in long so large megabyte values don't overflow int:
                // 4096 gives 4294967296 bytes. Zero or a negative value disables rollover.
                if (value > 0) {
                    _fileMaxSize = value;
                    _fileMaxSizeB = value * 1024L * 1024;
                } else {
                    _fileMaxSize = 0;
                    _fileMaxSizeB = 0;
                }
            }
        }

        /// <summary>
        /// 方法堆栈指数
        /// </summary>
        public int StackFrameIndex { get; set; }

        /// <summary>
        /// Private, so instances only come from CreateLogger or DefaultLogger.
        /// </summary>
        private Logger() { }

        /// <summary>
        /// 根据日志记录器名称获取记录器对象
        /// 没有则创建
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="logInfo"></param>
        /// <param name="allwaysInfo"></param>
        /// <returns></returns>
        public static Logger CreateLogger(string logger, LogInfo logInfo = null, bool allwaysInfo = false)
        {
            // Blank names and the default name map to the default logger. The null check on
            // _defaultLogger runs before the DefaultLogger getter creates it. So a LogInfo is
            // applied when the default logger is first created, and afterwards only when
            // allwaysInfo is true.
            if (string.IsNullOrWhiteSpace(logger) || logger == DefaultLoggerName) {
                if (logInfo != null) {
                    if (allwaysInfo || _defaultLogger == null) {
                        SetLogInfo(DefaultLogger, logInfo);
                    }
                }
                return DefaultLogger;
            } else {
                Logger log;
                // Lookup and insert happen under one lock, so concurrent callers with the same
                // name share one instance.
                lock (LoggersLock) {
                    if (Loggers == null) {
                        Loggers = new Dictionary<string, Logger>();
                        // New loggers use their name as FilePrefix unless the LogInfo sets
                        // another. The later branch repeats the same steps when the dictionary
                        // already exists.
                        log = new Logger { Name = logger, FilePrefix = logger };
                        if (logInfo != null) {
                            SetLogInfo(log, logInfo);
                        }
                        Loggers.Add(logger, log);
                    } else if (Loggers.ContainsKey(logger)) {
                        log = Loggers[logger];
                        // An existing logger keeps its settings unless allwaysInfo asks to reapply
                        // the LogInfo.
                        if (logInfo != null & allwaysInfo) {
                            SetLogInfo(log, logInfo);
                        }
                    } else {
                        log = new Logger { Name = logger, FilePrefix = logger };
                        if (logInfo != null) {
                            SetLogInfo(log, logInfo);
                        }
                        Loggers.Add(logger, log);
                    }
                }
                return log;
            }
        }

        /// <summary>
        /// 开始跟踪日志，分割日志输出，或者人为给一个函数段日志区分
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="logInfo"></param>
        /// <param name="allwaysInfo"></param>
        public static void BeginTracking(string logger = null, LogInfo logInfo = null, bool allwaysInfo = false)
        {
            // Creates and registers the named logger if needed before switching it to tracking
            // mode.
            CreateLogger(logger, logInfo, allwaysInfo)?.BeginTracking();
        }

        /// <summary>
        /// 结束跟踪日志
        /// </summary>
        /// <param name="logger"></param>
        public static void EndTracking(string logger = null)
        {
            CreateLogger(logger, null)?.EndTracking();
        }

        /// <summary>
        /// 开始跟踪日志，分割日志输出，或者人为给一个函数段日志区分
        /// </summary>
        public void BeginTracking()
        {
            // The next Output sees 1, writes the tracking header and method name, and moves the
            // counter to 2.
            _output_count = 1;
        }

        /// <summary>
        /// 结束跟踪日志
        /// </summary>
        public void EndTracking()
        {
            // With -1, the Trace call below skips both the normal block (which needs 0) and the
            // tracking block (which needs 1 or more), so only OutputLog's closing spacer is
            // written. That write goes to the trace-level file and is dropped if Trace is not in
            // Levels. The counter then returns to normal mode.
            _output_count = -1;
            OutputTrace(null);
            _output_count = 0;
        }

        /// <summary>
        /// 将LogInfo设置应用到日志对象
        /// </summary>
        /// <param name="info"></param>
        public void SetLogInfo(LogInfo info)
        {
            SetLogInfo(this, info);
        }

        /// <summary>
        /// 将日志对象的设置，拷贝为一个单独的 LogInfo，可以用于改动后应用到其它日志
        /// </summary>
        /// <returns></returns>
        public LogInfo GetLogInfo()
        {
            return GetLogInfo(this);
        }

        /// <summary>
        /// 输出 Info 级别
        /// </summary>
        public void OutputInfo(string message)
        {
            // Frames 0 to 2 are GetMethodName, Output and OutputInfo. GetFrame(index + 1) picks
            // frame 3, which is the caller.
            Output(LoggerLevel.Info, message, null, 2);
        }

        /// <summary>
        /// 输出 Trace 级别
        /// </summary>
        public void OutputTrace(string message)
        {
            Output(LoggerLevel.Trace, message, null, 2);
        }

        /// <summary>
        /// 输出 Debug 级别
        /// </summary>
        public void OutputDebug(string message)
        {
            Output(LoggerLevel.Debug, message, null, 2);
        }

        /// <summary>
        /// 输出 Warn 级别
        /// </summary>
        public void OutputWarn(string message)
        {
            Output(LoggerLevel.Warn, message, null, 2);
        }

        /// <summary>
        /// 输出 Error 级别
        /// </summary>
        public void OutputError(Exception ex, string message = null, int index = 0)
        {
            // index adds frames for callers that wrap OutputError, so the reported method is their
            // caller rather than the wrapper.
            Output(LoggerLevel.Error, message, ex, 2 + index);
        }

        #region Static

        /// <summary>
        /// 按照"日志对象不存在则使用默认日志对象"的规则设置指定日志对象的设置
        /// </summary>
        /// <param name="log"></param>
        /// <param name="info"></param>
        public static void SetLogInfo(Logger log, LogInfo info)
        {
            // A null LogInfo field leaves the current value, and blank Directory and Extension
            // values are skipped. Values go through the property setters, so normalization still
            // applies, such as adding the extension dot or computing the byte limit.
            if (info != null) {
                log.SpacerType = info.SpacerType ?? log.SpacerType;
                log.SubFolderFormat = info.SubFolderFormat ?? log.SubFolderFormat;
                // When info.Levels is null, the resolved Levels is written back. For a logger
                // still on the static fallback, this stores the current non-zero LoggerLevels in
                // _levels, so later changes to LoggerLevels no longer affect it.
                log.Levels = info.Levels ?? log.Levels;
                if (!string.IsNullOrWhiteSpace(info.Directory)) {
                    log.Directory = info.Directory;
                }
                if (!string.IsNullOrWhiteSpace(info.Extension)) {
                    log.Extension = info.Extension;
                }
                log.FilePrefix = info.FilePrefix ?? log.FilePrefix;
                log.FileSuffix = info.FileSuffix ?? log.FileSuffix;
                log.LevelOneFile = info.LevelOneFile ?? log.LevelOneFile;
                log.FileNameWithoutDate = info.FileNameWithoutDate ?? log.FileNameWithoutDate;
                log.StackFrameIndex = info.StackFrameIndex ?? log.StackFrameIndex;
                log.FileExistDays = info.FileExistDays ?? log.FileExistDays;
                log.FileMaxSize = info.FileMaxSize ?? log.FileMaxSize;
            }
        }

        /// <summary>
        /// 拷贝日志对象为一个单独的 LogInfo
        /// </summary>
        /// <param name="log"></param>
        /// <returns></returns>
        public static LogInfo GetLogInfo(Logger log)
        {
            // Every field is filled, so applying the result to another logger with SetLogInfo
            // overwrites all of its settings. Levels is the resolved value and Directory the full
            // path; Name is not copied.
            return new LogInfo {
                SpacerType = log.SpacerType,
                SubFolderFormat = log.SubFolderFormat,
                Levels = log.Levels,
                Directory = log.Directory,
                Extension = log.Extension,
                FilePrefix = log.FilePrefix,
                FileSuffix = log.FileSuffix,
                LevelOneFile = log.LevelOneFile,
                FileNameWithoutDate = log.FileNameWithoutDate,
                StackFrameIndex = log.StackFrameIndex,
                FileExistDays = log.FileExistDays,
                FileMaxSize = log.FileMaxSize
            };
        }

        /// <summary>
        /// 根据日志记录器名称判断日志记录器是否存在
        /// </summary>
        /// <param name="loggerName"></param>
        /// <returns></returns>
        public static bool Exists(string loggerName)
        {
            // The default name is reported as existing without locking or creating anything, since
            // that logger lives outside the registry. Blank names are never registered.
            if (loggerName == DefaultLoggerName) {
                return true;
            }
            lock (LoggersLock) {
                if (Loggers == null || string.IsNullOrWhiteSpace(loggerName)) {
                    return false;
                }
                return Loggers.ContainsKey(loggerName);
            }
        }
        /// <summary>
        /// 根据日志记录器名称获取记录器对象
        /// </summary>
        /// <param name="loggerName"></param>
        /// <returns></returns>
        public static Logger GetLogger(string loggerName)
        {
            if (loggerName == DefaultLoggerName) {
                return DefaultLogger;
            }
            // Exists takes LoggersLock again on the same thread, which Monitor allows, so the
            // check and the read see the same dictionary state. Unknown names give null, and
            // nothing is created here.
            lock (LoggersLock) {
                if (Exists(loggerName)) {
                    return Loggers[loggerName];
                } else {
                    return null;
                }
            }
        }
        /// <summary>
        /// 输出 Info 级别
        /// </summary>
        public static void Info(string message, string logger = null, LogInfo logInfo = null, bool allwaysInfo = false)
        {
            // Index 3 is one more than in the instance methods because of the extra static Output
            // frame between this method and GetMethodName.
            Output(logger, LoggerLevel.Info, message, null, 3, logInfo, allwaysInfo);
        }
        /// <summary>
        /// 输出 Trace 级别
        /// </summary>
        public static void Trace(string message, string logger = null, LogInfo logInfo = null, bool allwaysInfo = false)
        {
            Output(logger, LoggerLevel.Trace, message, null, 3, logInfo, allwaysInfo);
        }
        /// <summary>
        /// 输出 Debug 级别
        /// </summary>
        public static void Debug(string message, string logger = null, LogInfo logInfo = null, bool allwaysInfo = false)
        {
            Output(logger, LoggerLevel.Debug, message, null, 3, logInfo, allwaysInfo);
        }
        /// <summary>
        /// 输出 Warn 级别
        /// </summary>
        public static void Warn(string message, string logger = null, LogInfo logInfo = null, bool allwaysInfo = false)
        {
            Output(logger, LoggerLevel.Warn, message, null, 3, logInfo, allwaysInfo);
        }
        /// <summary>
        /// 输出 Error 级别
        /// </summary>
        public static void Error(Exception ex, string message = null, string logger = null, LogInfo logInfo = null, bool allwaysInfo = false)
        {
            Output(logger, LoggerLevel.Error, message, ex, 3, logInfo, allwaysInfo);
        }
        /// <summary>
        /// 输出 Error 级别
        /// </summary>
        public static void Error(int index, Exception ex, string message = null, string logger = null, LogInfo logInfo = null, bool allwaysInfo = false)
        {
            // index adds frames for wrappers around this call so the reported method is their
            // caller.
            Output(logger, LoggerLevel.Error, message, ex, 3 + index, logInfo, allwaysInfo);
        }

        /// <summary>
        /// 释放日志对象
        /// </summary>
        /// <param name="logger"></param>
        public static void Dispose(string logger = null)
        {
            // Goes through CreateLogger, so an unregistered name is created and then removed at
            // once. The default name results in no change.
            CreateLogger(logger)?.Dispose();
        }
        #endregion
        /// <summary>
        /// 日志输出逻辑
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="level"></param>
        /// <param name="message"></param>
        /// <param name="ex"></param>
        /// <param name="index"></param>
        /// <param name="logInfo"></param>
        /// <param name="allwaysInfo"></param>
        private static void Output(string logger, LoggerLevel level, string message, Exception ex, int index, LogInfo logInfo = null, bool allwaysInfo = false)
        {
            // CreateLogger always returns a logger here, registering the name if needed and
            // applying logInfo by its rules before the entry is written.
            var log = CreateLogger(logger, logInfo, allwaysInfo);
            log.Output(level, message, ex, index);
        }
        private void Output(LoggerLevel level, string message, Exception ex, int index)
        {
            int levelIndex;
            // Only the five single levels map to an index. Any other value, including combined
            // flags, writes nothing.
            switch (level) {
                case LoggerLevel.Error: { levelIndex = 0; break; }
                case LoggerLevel.Warn: { levelIndex = 1; break; }
                case LoggerLevel.Debug: { levelIndex = 2; break; }
                case LoggerLevel.Trace: { levelIndex = 3; break; }
                case LoggerLevel.Info: { levelIndex = 4; break; }
                default:
                    return;
            }

            // Entries whose level is not in Levels (the instance value or the static fallback) are
            // dropped before any file work.
            if (!Levels.HasFlag(level)) {
                return;
            }

            var now = DateTime.Now;
            var date = now.ToString("yyyyMMdd");

            string name;
            // Picks the file base name: one shared file or one per level, with or without the
            // yyyyMMdd date, giving log, log_yyyyMMdd, info or info_yyyyMMdd.
            if (LevelOneFile && FileNameWithoutDate) {
                name = "log";
            } else if (LevelOneFile) {
                name = "log_" + date;
            } else if (FileNameWithoutDate) {
                name = CodeNames[levelIndex];
            } else {
                name = CodeNames[levelIndex] + "_" + date;
            }

            string path = _directory;
            // A format containing '<' is expanded by GetSubDir for the current time. Otherwise the
            // text is used as a fixed subfolder.
            if (!string.IsNullOrWhiteSpace(SubFolderFormat)) {
                if (SubFolderFormat.Contains("<")) {
                    path = Path.Combine(path, GetSubDir(now));
                } else {
                    path = Path.Combine(path, SubFolderFormat);
                }
            }

            // A null prefix or suffix concatenates as empty: logger "app" with no suffix writing a
            // dated Warn entry gives app_warn_yyyyMMdd_.log. DeleteExpiredLogFile's patterns
            // depend on this prefix_*_suffix shape.
            var fileName = Path.Combine(path, FilePrefix + "_" + name + "_" + FileSuffix + _extension);

            var builder = new StringBuilder();
            // In normal mode every entry is a full block: optional opening spacer, level code,
            // timestamp, calling method, message and exception.
            if (_output_count == 0) {
                if (SpacerType == SpacerType.Both || SpacerType == SpacerType.Begin) {
                    builder.AppendLine(Spacer + " " + Name);
                }
                builder.Append(Codes[levelIndex]);
                builder.AppendLine(now.ToString("yyyy-MM-dd HH:mm:ss.ffffff"));
                builder.AppendLine(GetMethodName(index));
                if (message != null) {
                    builder.Append("Message : ");
                    builder.AppendLine(message);
                }
                if (ex != null) {
                    builder.AppendLine("Exception : ");
                    var exstr = ex.ToString();
                    if (ex.InnerException != null) {
                        // Puts each inner-exception marker on its own line.
                        exstr = exstr.Replace(" ---> ", Environment.NewLine + " ---> ");
                    }
                    builder.AppendLine(exstr);
                }
            }
            // The first entry after BeginTracking writes one header with the name and date, plus
            // the calling method. Later tracked entries omit both.
            if (_output_count == 1) {
                if (SpacerType == SpacerType.Both || SpacerType == SpacerType.Begin) {
                    builder.AppendLine(string.Format("{0} {1} {2:[yyyy-MM-dd]}", Spacer, Name, now));
                }
                builder.AppendLine(GetMethodName(index));
            }
            // Tracked entries are one compact line each, and a null message leaves the line empty
            // after the time. The increment moves 1 to 2 so the header is written once.
            if (_output_count >= 1) {
                builder.Append(Codes[levelIndex]);
                builder.Append(now.ToString("[HH:mm:ss.ffffff] "));
                builder.AppendLine(message);
                if (ex != null) {
                    var exstr = ex.ToString();
                    if (ex.InnerException != null) {
                        exstr = exstr.Replace(" ---> ", Environment.NewLine + " ---> ");
                    }
                    builder.AppendLine(exstr);
                }
                _output_count += 1;
            }
            // Locking the instance serializes rollover checks and appends for this logger across
            // threads.
            lock (this) {
                OutputLog(path, fileName, now, builder);
            } 
        }

        private string GetMethodName(int index)
        {
            // StackFrameIndex shifts every lookup by a fixed amount on top of the per-call index.
            index += StackFrameIndex;
            try {
                var st = new StackTrace(false);
                if (st != null) {
                    // The index is clamped into the frame range, and GetFrame(index + 1) skips
                    // this method's own frame. A missing frame or method leaves the result null,
                    // which writes an empty line.
                    if (index < 0) {
                        index = 0;
                    } else if (index >= st.FrameCount) {
                        index = st.FrameCount - 1;
                    }
                    var stackFrame = st.GetFrame(index + 1);
                    if (stackFrame != null) {
                        var methodBase = stackFrame.GetMethod();
                        if (methodBase != null) {
                            // Written as the reflected type followed by the method signature in
                            // brackets.
                            return string.Format("{0} [{1}]", methodBase.ReflectedType, methodBase);
                        }
                    }
                }
            } catch (Exception ex) {
                //失败场景较多，且对业务影响较小，此处仅做调试输出
                WriteLine_Debug(this, ex.ToString());
                // A fixed notice replaces the method name so the entry is still written.
                return "Logger-Error:日志输出方法名获取异常，原信息(异常)请参见下方信息。";
            }
            return null;
        }

        private string GetSubDir(DateTime now)
        {
            // Simple tokens are replaced first, and plain <date> becomes yyyy-MM-dd, so only
            // tokens like <date:yyyy-MM> reach the format step.
            string dir = SubFolderFormat;
            dir = dir.Replace("<name>", Name);
            dir = dir.Replace("<prefix>", FilePrefix);
            dir = dir.Replace("<suffix>", FileSuffix);
            dir = dir.Replace("<date>", now.ToString("yyyy-MM-dd"));
            // Those tokens become composite format items: "<name>\<date:yyyy-MM>" for logger app
            // becomes "app\{0:yyyy-MM}" and is formatted with now. Every remaining '>' turns into
            // '}', so the string must be a valid format at that point or string.Format throws.
            if (dir.Contains("<date")) {
                dir = dir.Replace("<date", "{0");
                dir = dir.Replace(">", "}");
                return string.Format(dir, now);
            }
            return dir;
        }

        private void OutputLog(string dir, string fileName, DateTime now, StringBuilder builder)
        {
            try {
                // Creating the folder first lets the existence check and the later append work for
                // new subfolders.
                if (!System.IO.Directory.Exists(dir)) {
                    System.IO.Directory.CreateDirectory(dir);
                }
                if (File.Exists(fileName)) {
                    // Rollover renames a file already over the limit to name(ticks).ext, so the
                    // append below starts a new file. The size is checked before appending, so a
                    // file can exceed the limit by one entry.
                    if (_fileMaxSizeB > 0) {
                        var finfo = new FileInfo(fileName);
                        if (finfo.Length > _fileMaxSizeB) {
                            // Dated files get a new name each day and queue cleanup in the branch
                            // below. Undated files only get a new file here, so cleanup is queued
                            // on rollover instead.
                            if (FileNameWithoutDate && _fileExistDays > 0) {
                                ThreadPool.QueueUserWorkItem(DeleteExpiredLogFile, dir);
                            }
                            var newFileName = Path.Combine(dir, string.Format("{0}({1}){2}", Path.GetFileNameWithoutExtension(fileName), now.Ticks, _extension));
                            finfo.MoveTo(newFileName);
                        }
                    }
                } else if (_fileExistDays > 0) {
                    ThreadPool.QueueUserWorkItem(DeleteExpiredLogFile, dir);
                }
            } catch (Exception ex) {
                WriteLine_Debug(this, ex.ToString());
                builder.AppendLine("Logger-Error:指定新日志文件出现异常。");
            }

            // Closing lines are added only in normal mode or during EndTracking (count -1). Both
            // adds a bare spacer, End adds one with the name, and Begin adds none.
            if (_output_count <= 0) {
                if (this.SpacerType == SpacerType.Both) {
                    builder.AppendLine(Spacer);
                } if (this.SpacerType == SpacerType.End) {
                    builder.AppendLine(Spacer + " " + Name);
                }
            }
            string msg = builder.ToString();
            try {
                // The text is also echoed to trace listeners before the append.
                Write_Debug(this, msg);
                File.AppendAllText(fileName, msg, Encoding.UTF8);
            } catch (Exception ex) {
                // If the append fails, the entry and the exception go to a sibling file
                // name(_ticks).ext. The underscore keeps it apart from rollover names, and both
                // kinds match the (*) cleanup pattern.
                var newFileName = Path.Combine(dir, string.Format("{0}(_{1}){2}", Path.GetFileNameWithoutExtension(fileName), now.Ticks, _extension));
                try {
                    var exstr = ex.ToString();
                    WriteLine_Debug(this, exstr);
                    File.AppendAllText(newFileName, msg, Encoding.UTF8);
                    File.AppendAllText(newFileName, exstr, Encoding.UTF8);
                } catch (Exception ex_other) {
                    WriteLine_Debug(this, ex_other.ToString());
                }
            }
        }

        /// <summary>
        /// 删除过期的日志文件
        /// </summary>
        /// <param name="state"></param>
        private void DeleteExpiredLogFile(object state)
        {
            try {
                // state is the folder passed by OutputLog. A null state becomes an empty path,
                // which GetFiles rejects and the outer catch handles.
                var dir = (state ?? "").ToString();
                var parent = dir;
                // Matches this logger's regular files, such as app_*_.log.
                var pattern = FilePrefix + "_*_" + FileSuffix + _extension;
                var files = System.IO.Directory.GetFiles(parent, pattern);
                DateTime expiredTime;
                if (files != null && files.Length > 0) {
                    // The cutoff is midnight today minus the days. With 60, any file last written
                    // before midnight 60 days ago is deleted.
                    expiredTime = DateTime.Now.Date.AddDays(0 - _fileExistDays);
                    foreach (var file in files) {
                        // Each file has its own try, so one locked or vanished file doesn't stop
                        // the rest.
                        try {
                            if (File.GetLastWriteTime(file) < expiredTime) {
                                File.Delete(file);
                            }
                        } catch (Exception ex) {
                            WriteLine_Debug(this, ex.ToString());
                        }
                    }
                }
                // The second pass covers rollover and fallback copies such as app_*_(*).log,
                // judged by creation time instead of last write time.
                pattern = FilePrefix + "_*_" + FileSuffix + "(*)" + _extension;
                files = System.IO.Directory.GetFiles(parent, pattern);
                if (files != null && files.Length > 0) {
                    expiredTime = DateTime.Now.Date.AddDays(0 - _fileExistDays);
                    foreach (var file in files) {
                        try {
                            if (File.GetCreationTime(file) < expiredTime) {
                                File.Delete(file);
                            }
                        } catch (Exception ex) {
                            WriteLine_Debug(this, ex.ToString());
                        }
                    }
                }
            } catch (Exception ex) {
                WriteLine_Debug(this, ex.ToString());
            }
        }

        private static void WriteLine_Debug(Logger logger, string message)
        {
            // The header with time, type and name is written in normal mode (0) and at count 2.
            // Count 2 is the first tracked entry, so a tracking block gets one header.
            if (logger._output_count == 0 || logger._output_count == 2) {
                System.Diagnostics.Trace.WriteLine(string.Format("[{0:yyyy-MM-dd HH:mm:ss.ffffff}][{1}] : {2}", DateTime.Now, logger.GetType(), logger.Name));
            }
            System.Diagnostics.Trace.WriteLine(message ?? "");
        }

        private static void Write_Debug(Logger logger, string message)
        {
            if (logger._output_count == 0 || logger._output_count == 2) {
                System.Diagnostics.Trace.WriteLine(string.Format("[{0:yyyy-MM-dd HH:mm:ss.ffffff}][{1}] : {2}", DateTime.Now, logger.GetType(), logger.Name));
            }
            // Uses Write rather than WriteLine because the entry text already ends with a newline.
            System.Diagnostics.Trace.Write(message ?? "");
        }

        /// <summary>
        /// 释放日志对象
        /// </summary>
        public void Dispose()
        {
            // Only removes the name from the registry; each write opens and closes its file, so no
            // handle is held. A later CreateLogger with the same name makes a new instance.
            if (Name != DefaultLoggerName) {
                lock (LoggersLock) {
                    if (Loggers?.ContainsKey(Name) == true) {
                        Loggers.Remove(Name);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 日志信息，用于配置日志对象
    /// </summary>
    public class LogInfo
    {
        /// <summary>
        /// 日志框格式
        /// </summary>
        public SpacerType? SpacerType { get; set; }
        /// <summary>
        /// 日志文件夹的子文件夹的命名格式，
        /// 可以使用 [name, date, prefix, suffix] : &lt;date:yyyy-MM-dd&gt;
        /// </summary>
        public string SubFolderFormat { get; set; }
        /// <summary>
        /// 此日志对象的日志级别
        /// </summary>
        public LoggerLevel? Levels { get; set; }
        /// <summary>
        /// 日志文件存储的目录，相对路径则基于 Root 路径
        /// </summary>
        public string Directory { get; set; }
        /// <summary>
        /// 日志文件的扩展名
        /// </summary>
        public string Extension { get; set; }
        /// <summary>
        /// 日志文件名称的前缀
        /// </summary>
        public string FilePrefix { get; set; }
        /// <summary>
        /// 日志文件名称的后缀
        /// </summary>
        public string FileSuffix { get; set; }
        /// <summary>
        /// 所有级别的日志写到同一个文件中
        /// </summary>
        public bool? LevelOneFile { get; set; }
        /// <summary>
        /// 不使用日期作为文件名
        /// </summary>
        public bool? FileNameWithoutDate { get; set; }
        /// <summary>
        /// 方法堆栈指数
        /// </summary>
        public int? StackFrameIndex { get; set; }
        /// <summary>
        /// 日志文件存在的时间 指 days=60 表示60天都存在,小于0表示一直存在
        /// </summary>
        public int? FileExistDays { get; set; }
        /// <summary>
        /// 日志文件最大值 M,为0关闭
        /// </summary>
        public int? FileMaxSize { get; set; }
    }



}
