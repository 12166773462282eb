/*
 * Reports where the running application and its assemblies live on disk, and which version numbers
 * they carry, by wrapping WinForms Application, the AppDomain and assembly metadata. Relative
 * paths are resolved by combining them with either the domain's base directory or a given
 * assembly's folder. Version queries come in two forms: parameterless ones that read the entry
 * assembly, and extension methods that read any assembly passed in. The class is static and keeps
 * no state.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace Curtain.Windows
{
    /// <summary>
    /// アプリケーション情報
    /// </summary>
    public static class ApplicationInformation
    {
        /// <summary>
        /// スタートアップ
        /// </summary>
        public static String StartupPath
        {
            get
            {
                return Application.StartupPath;
            }
        }

        /// <summary>
        /// フルフォーマットのファイルパス
        /// </summary>
        /// <example>
        /// ApplicationInformation.StartupDirectory = AppDomain.CurrentDomain.BaseDirectory
        /// </example>
        public static String StartupDirectory
        {
            get
            {
                return AppDomain.CurrentDomain.BaseDirectory;
            }
        }

        public static String ExecutablePath
        {
            get
            {
                return Application.ExecutablePath;
            }
        }

        /// <summary>
        /// 絶対パスの生成
        /// </summary>
        /// <example>
        /// ApplicationInformation.GetAbsolutePath("Test.txt") = C:\Development\Curtain\Sources\Curtain.Win32.Common\bin\Debug\Test.txt
        /// </example>
        /// <param name="relativePath"></param>
        /// <returns></returns>
        public static String GetAbsolutePath(String relativePath)
        {
            // Path.Combine returns relativePath unchanged when it is already rooted, so absolute
            // paths pass through; relative ones resolve against the domain base directory, not the
            // current working directory.
            return Path.Combine(StartupDirectory, relativePath);
        }

        /// <summary>
        /// 絶対パスの生成(Assembly)
        /// </summary>
        /// <param name="assembly">対象のアセンブリ</param>
        /// <param name="relativePath">相対パス</param>
        /// <returns></returns>
        public static String GetAbsolutePath(this Assembly assembly, String relativePath)
        {
            return Path.Combine(assembly.GetAssemblyDirectory(), relativePath);
        }

        /// <summary>
        /// アセンブリの実行フォルダ
        /// </summary>
        /// <example>
        /// C:\Development\Curtain\Sources\Curtain.Win32.Common\bin\Debug\
        /// </example>
        /// <param name="assembly">アセンブリ</param>
        /// <param name="hasPath">パスをつけるかどうか</param>
        /// <returns>アセンブリの作業場所</returns>
        public static String GetAssemblyDirectory(this Assembly assembly, Boolean hasPath = true)
        {
            // CodeBase is a file URI, so it is turned into a local path through Uri.LocalPath
            // before the directory is taken; hasPath true appends the platform separator so a file
            // name can be concatenated directly.
            if (hasPath)
                return Path.GetDirectoryName(new Uri(assembly.CodeBase).LocalPath) + Path.DirectorySeparatorChar;
            else
                return Path.GetDirectoryName(new Uri(assembly.CodeBase).LocalPath);

        }

        public static Version GetAssemblyVersion()
        {
            return Assembly.GetEntryAssembly().GetName().Version;
        }

        public static String GetAssemblyFileVersion()
        {
            // Reads the file-version resource of the entry assembly's file, which is separate from
            // the Version that GetAssemblyVersion returns and may differ from it.
            return FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion;
        }

        public static String GetAssemblyInformationalVersion()
        {
            return Application.ProductVersion;
        }

        public static Version GetAssemblyVersion(this Assembly assembly)
        {
            return assembly.GetName().Version;
        }

        public static String GetAssemblyFileVersion(this Assembly assembly)
        {
            return FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
        }

        public static String GetAssemblyInformationalVersion(this Assembly assembly)
        {
            // Takes the product version from the given assembly file's version resource, where the
            // parameterless overload above asks Application.ProductVersion instead.
            return FileVersionInfo.GetVersionInfo(assembly.Location).ProductVersion;
        }
    }
}
