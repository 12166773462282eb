using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Curtain.Windows
{
    /// <summary>
    /// WindowsAPI
    /// </summary>
    public static class WindowsAPI
    {
        /// <summary>
        /// GetWindow / MSDN正式
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="uCmd"></param>
        /// <returns></returns>
        public static IntPtr GetWindow(IntPtr hWnd, int uCmd)
        {
            return Win32.GetWindow(hWnd, uCmd);
        }

        /// <summary>
        /// GetWindow / Handle指定
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="uCmd"></param>
        /// <returns></returns>
        public static IntPtr GetWindow(HandleRef hWnd, int uCmd)
        {
            return Win32.GetWindow(hWnd, uCmd);
        }

        /// <summary>
        /// GetWindowDC / MSDN正式
        /// </summary>
        /// <remarks>
        /// 引数に指定したウィンドウのデバイスコンテキストを取得？（たぶん）
        /// </remarks>
        /// <param name="hWnd">ウィンドウのハンドル</param>
        /// <returns>デバイスコンテキストハンドル</returns>
        public static IntPtr GetWindowDC(IntPtr hWnd)
        {
            return Win32.GetWindowDC(hWnd);
        }

        /// <summary>
        /// FindWindow / MSDN正式
        /// </summary>
        /// <remarks>
        /// 指定したウィンドウのハンドルを取得
        /// </remarks>
        /// <param name="lpClassName">ウィンドウクラスの名前</param>
        /// <param name="lpWindowName">ウィンドウ名</param>
        /// <returns>見つかったウィンドウのハンドル</returns>
        public static IntPtr FindWindow(string lpClassName, string lpWindowName)
        {
            return Win32.FindWindow(lpClassName, lpWindowName);
        }

        public static IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow)
        {
            return Win32.FindWindowEx(hwndParent, hwndChildAfter, lpszClass, lpszWindow);
        }

        public static IntPtr GetForegroundWindow()
        {
            return Win32.GetForegroundWindow();
        }

        /// <summary>
        /// 指定されたウィンドウを復元する
        /// </summary>
        /// <param name="hWnd"></param>
        /// <returns></returns>
        public static bool WakeupWindow(IntPtr hWnd)
        {
            if (hWnd == System.IntPtr.Zero) return false;
            if (Win32.IsIconic(hWnd) || !Win32.IsWindowVisible(hWnd))
                Win32.ShowWindowAsync(hWnd, Win32.SW_RESTORE);
            Win32.SetForegroundWindow(hWnd);
            return true;
        }

        /// <summary>
        /// ReleaseDC / MSDN正式
        /// 指定したデバイスコンテキストを解放する
        /// </summary>
        /// <param name="hWnd">ウィンドウのハンドル</param>
        /// <param name="hDC">HDC;解放するデバイスコンテキストのハンドル</param>
        /// <returns></returns>
        public static int ReleaseDC(IntPtr hWnd, IntPtr hDC)
        {
            return Win32.ReleaseDC(hWnd, hDC);
        }

        /// <summary>
        /// MessageBeep / MSDN正式
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool MessageBeep(BeepType type)
        {
            return Win32.MessageBeep((int)type);
        }

        /// <summary>
        /// SendMessage_HandleRef / MSDN正式
        /// </summary>
        /// <param name="c"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        public static IntPtr SendMessage(Control c, Int32 msg, Int32 wParam, Int32 lParam)
        {
            return Win32.SendMessage(new HandleRef(c, c.Handle), msg, wParam, lParam);
        }

        /// <summary>
        /// SendMessage_HandleRef / MSDN正式
        /// </summary>
        /// <param name="hWnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <returns></returns>
        public static IntPtr SendMessage(IntPtr hWnd, Int32 msg, Int32 wParam, Int32 lParam)
        {
            return Win32.SendMessage(hWnd, msg, wParam, lParam);
        }

        public static HandleRef NullHandleRef = new HandleRef(null, IntPtr.Zero);

        /// <summary>
        /// 指定したINIファイルに文字列を書き込む
        /// </summary>
        /// <param name="section">INIファイルのセクション名</param>
        /// <param name="key">INIファイルのキー名</param>
        /// <param name="value">書き込む文字列</param>
        /// <param name="filePath">INIファイルのパス</param>
        /// <returns></returns>
        public static bool WriteINI(string section, string key, string value, string filePath)
        {
            return WriteINI(section, key, value, filePath, Encoding.UTF8);
        }

        public static bool WriteINI(string section, string key, string value, string filePath, Encoding encoding)
        {
            if (!string.IsNullOrEmpty(value) && (value[0] == ' ' || value[value.Length - 1] == ' '))
                value = "'" + value + "'";
            return (Win32.WritePrivateProfileString(section, key, encoding.GetBytes(value + "\0"), filePath) > 0);
        }


        /// <summary>
        /// 指定したINIファイルから文字列を取得する
        /// </summary>
        /// <param name="section">INIファイルのセクション名</param>
        /// <param name="key">INIファイルのキー名</param>
        /// <param name="defValue">キーが無かった時に返される文字列</param>
        /// <param name="refValue">読み込んできた文字列を格納する参照文字列</param>
        /// <param name="size">格納する文字列の最大サイズ</param>
        /// <param name="filePath">INIファイルのパス</param>
        /// <returns>処理に成功すればtrue、失敗すればfalse</returns>
        public static bool ReadINI(string section, string key, string defValue, out string refValue, int size, string filePath)
        {
            return ReadINI(section, key, defValue, out refValue, size, filePath, Encoding.UTF8);
        }

        public static bool ReadINI(string section, string key, string defValue, out string refValue, int size, string filePath, Encoding encoding)
        {
            byte[] buffer = new byte[size];
            var result = Win32.GetPrivateProfileString(section, key, string.IsNullOrEmpty(defValue) ? null : encoding.GetBytes(defValue + "\0"), buffer, size, filePath);
            refValue = encoding.GetString(buffer, 0, result);
            return (result > 0);
        }

        /// <summary>
        /// KeysからChar
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static char KeysToChar(Keys key)
        {
            return Convert.ToChar(Win32.MapVirtualKey((uint)key, 2));
        }
    }
}
