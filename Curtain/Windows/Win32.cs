using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Curtain.Windows
{
    /// <summary>
    /// Window系统API服务类。
    /// </summary>
    public static class Win32
    {
        /// <summary>
        /// 还原窗体(ShowWindowAsync的nCmdShow)。
        /// </summary>
        public const int SW_RESTORE = 9;
        #region DLLImport
        /// <summary>
        /// 取得相关窗体句柄。
        /// </summary>
        /// <param name="hWnd">指定窗体句柄。</param>
        /// <param name="uCmd">指定窗体关系参数。</param>
        /// <returns>相关窗体句柄。</returns>
        [DllImport("user32.dll")]
        public static extern IntPtr GetWindow(IntPtr hWnd, int uCmd);
        /// <summary>
        /// 取得相关窗体句柄。
        /// </summary>
        /// <param name="hWnd">指定窗体句柄。</param>
        /// <param name="uCmd">指定窗体关系参数。</param>
        /// <returns>相关窗体句柄。</returns>
        [DllImport("user32.dll")]
        public static extern IntPtr GetWindow(HandleRef hWnd, int uCmd);
        /// <summary>
        /// 取得指定窗口的客户区域的设备上下文DC(Device Context)。
        /// </summary>
        /// <param name="hwnd">要取得设备上下文的窗口句柄.</param>
        /// <returns>若操作成功，则返回客户区域的设备上下文DC；否则返回0。</returns>
        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hwnd);
        /// <summary>
        /// 取得指定窗口的设备上下文DC(Device Context)。
        /// </summary>
        /// <param name="hWnd">要取得设备上下文的窗口句柄。</param>
        /// <returns>若操作成功，则返回窗口的设备上下文DC；否则返回0。</returns>
        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowDC(IntPtr hWnd);
        /// <summary> 
        /// 释放设备上下文环境DC(Device Context)。
        /// </summary>
        /// <param name="hWnd">要释放DC对应的窗口句柄。</param>
        /// <param name="hDC">要释放DC的句柄。</param>
        /// <returns>若操作成功,则返回1,否则返回0。</returns> 
        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
        /// <summary>
        /// 搜索顶级窗口。
        /// </summary>
        /// <param name="lpClassName">窗口类型名,若不是指定类型,则为null。</param>
        /// <param name="lpWindowName">窗体标题名,若无指定标题,则为null。</param>
        /// <returns>若操作成功,则返回窗口句柄，否则返回0。</returns>
        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        /// <summary>
        /// 在窗口列表中寻找与指定条件相符的第一个子窗口。 
        /// </summary>
        /// <param name="hwndParent">父窗口句柄。若为0，则以Desktop窗口为父窗口，函数搜寻Desktop窗口的所有子窗口。</param>
        /// <param name="hwndChildAfter">子窗口句柄。必须为hwndParent窗口的直接子窗口且在Z序中排在hwndChildAfter之后、hwndParent之前。</param>
        /// <param name="lpszClass">子窗口的类名。</param>
        /// <param name="lpszWindow">子窗口的标题名。</param>
        /// <returns>若函数执行成功，则返回值为查找的子窗口句柄。若函数执行失败，则返回值为零。</returns>
        [DllImport("user32.dll")]
        public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);
        /// <summary>
        /// 将创建指定窗口的线程设置到前台，并且激活该窗口。 
        /// 键盘输入转向该窗口，并为用户改各种可视的记号。
        /// 系统给创建前台窗口的线程分配的权限稍高于其他线程。
        /// </summary>
        /// <param name="hWnd">将被激活并被调入前台的窗口句柄。</param>
        /// <returns>若窗口设入了前台,则返回值为true，否则为false。</returns>
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        /// <summary>
        /// 取得前台窗口句柄，即用户当前工作区的窗口。 
        /// </summary>
        /// <returns>若函数执行成功，则返回值为之前的桌面窗口句柄。若函数执行失败，则返回值为空。</returns>
        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();
        /// <summary>
        /// 显示窗体。
        /// </summary>
        /// <param name="hWnd">要显示的窗体句柄。</param>
        /// <param name="nCmdShow">窗体的显示状态(参见WindowShowState枚举)。</param>
        /// <returns>若函数执行成功，则返回值为0。若函数执行失败，则返回值为非0。</returns>
        [DllImport("User32.dll")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
        /// <summary>
        /// 是否是最小化窗口。
        /// </summary>
        /// <param name="hWnd">窗口句柄。</param>
        /// <returns>true，窗口为最小化，false，窗口非最小化。</returns>
        [DllImport("User32.dll")]
        public static extern bool IsIconic(IntPtr hWnd);
        /// <summary>
        /// 指定窗口是否允许操作。
        /// </summary>
        /// <param name="hWnd">窗口句柄。</param>
        /// <returns>true，窗口允许操作，false，窗口无法操作。</returns>
        [DllImport("User32.dll")]
        public static extern bool IsWindowEnabled(IntPtr hWnd);
        /// <summary>
        /// 指定窗口是否可见。
        /// </summary>
        /// <param name="hWnd">窗口句柄。</param>
        /// <returns>true，窗口可见，false，窗口不可见。</returns>
        [DllImport("User32.dll")]
        public static extern bool IsWindowVisible(IntPtr hWnd);
        /// <summary> 
        /// 使指定的控件允许或禁止响应鼠标或键盘事件。 
        /// 当此控件被禁止时，它呈现为浅灰色。
        /// </summary>
        /// <param name="hwnd">控件句柄。</param>
        /// <param name="bEnable">控件允许状态(true允许，false禁止)。</param>
        /// <returns>若函数执行之前，控件已被禁止，则返回值为true。 
        /// 若函数执行之前，控件未被禁止，则返回值为false。 
        /// </returns>
        [DllImport("user32.dll")]
        public static extern bool EnableWindow(IntPtr hwnd, bool bEnable);
        /// <summary>
        /// 获得一个动画效果显示或隐藏一个窗口。
        /// </summary>
        /// <param name="hwnd">控件句柄。</param>
        /// <param name="dwTime">动画效果时间(以毫秒为单位)。</param>
        /// <param name="dwFlags">动画效果参数(参见AnimateWindowState枚举)。</param>
        /// <returns></returns>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool AnimateWindow(IntPtr hwnd, int dwTime, int dwFlags);
        /// <summary>
        /// 用于播放声音。
        /// </summary>
        /// <param name="type">声音类型(参见BeepType枚举)。</param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        public static extern bool MessageBeep(int type);

        /// <summary>
        /// 窗口中发送消息。
        /// </summary>
        /// <param name="hWnd">接受发送消息的窗口的句柄,如果该参数为HWND_BROADCAST,则消息发送到所有的顶层窗口中,包括无效窗口和不可见消息。</param>
        /// <param name="msg">指定被发送的消息。</param>
        /// <param name="wParam">指定附加的消息指定信息</param>
        /// <param name="lParam">指定附加的消息指定信息</param>
        /// <returns>返回值指定消息处理的结果和具体的消息有关。</returns>
        [DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(HandleRef hWnd, int msg, int wParam, int lParam);
        /// <summary>
        /// 向窗口中发送消息。
        /// </summary>
        /// <param name="hWnd">接受发送消息的窗口的句柄,如果该参数为HWND_BROADCAST,则消息发送到所有的顶层窗口中,包括无效窗口和不可见消息。</param>
        /// <param name="msg">指定被发送的消息。</param>
        /// <param name="wParam">指定附加的消息指定信息</param>
        /// <param name="lParam">指定附加的消息指定信息</param>
        /// <returns>返回值指定消息处理的结果和具体的消息有关。</returns>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);
        /// <summary>
        /// 向窗口中发送消息。
        /// </summary>
        /// <param name="hWnd">接受发送消息的窗口的句柄,如果该参数为HWND_BROADCAST,则消息发送到所有的顶层窗口中,包括无效窗口和不可见消息。</param>
        /// <param name="msg">指定被发送的消息。</param>
        /// <param name="wParam">指定附加的消息指定信息</param>
        /// <param name="lParam">指定附加的消息指定信息</param>
        /// <returns>返回值指定消息处理的结果和具体的消息有关。</returns>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, string lParam);
        /// <summary>
        /// 该函数转换虚拟键码和扫描码，虚拟键码转换为扫描码，扫描码转换为虚拟键码，或虚拟键码转换为字符值。
        /// </summary>
        /// <param name="uCode">虚拟码或是扫描码。</param>
        /// <param name="uMapType">下面的其中之一：
        ///VK_TO_VSC或0，键码被转换；
        ///VSC_TO_VK或1，扫描码被转换；
        ///VK_TO_CHAR或2，用 MapVirtualKey返回非死亡键的非死亡字符
        ///VSC_TO_VKEX或3
        ///如果无法转换,那么返回0。
        ///</param>
        /// <returns></returns>
        [DllImport("user32.dll")]
        public static extern int MapVirtualKey(uint uCode, uint uMapType);

        /// <summary>
        /// 写入指定INI文件。
        /// </summary>
        /// <param name="section">段落名称。</param>
        /// <param name="key">键名称。</param>
        /// <param name="value">写入值。</param>
        /// <param name="filePath">INI文件路径。</param>
        /// <returns>若操作成功，则返回非0，若操作失败，则返回0。</returns>
        [DllImport("kernel32")]
        public static extern long WritePrivateProfileString(byte[] section, byte[] key, byte[] value, string filePath);
        /// <summary>
        /// 写入指定INI文件。
        /// </summary>
        /// <param name="section">段落名称。</param>
        /// <param name="key">键名称。</param>
        /// <param name="value">写入值。</param>
        /// <param name="filePath">INI文件路径。</param>
        /// <returns>若操作成功，则返回非0，若操作失败，则返回0。</returns>
        [DllImport("kernel32")]
        public static extern long WritePrivateProfileString(string section, string key, byte[] value, string filePath);
        /// <summary>
        /// 写入指定INI文件。
        /// </summary>
        /// <param name="section">段落名称。</param>
        /// <param name="key">键名称。</param>
        /// <param name="val">写入值。</param>
        /// <param name="filePath">INI文件路径。</param>
        /// <returns>若操作成功，则返回非0，若操作失败，则返回0。</returns>
        [DllImport("kernel32")]
        public static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        /// <summary>
        /// 读取指定INI文件。
        /// </summary>
        /// <param name="section">段落名称。</param>
        /// <param name="key">键名称。</param>
        /// <param name="defValue">未找到段落名称及键名称时默认值。</param>
        /// <param name="refValue">查询得到的字符串。</param>
        /// <param name="size">查询字符串的最大长度。</param>
        /// <param name="filePath">INI文件路径。</param>
        /// <returns></returns>
        [DllImport("kernel32")]
        public static extern int GetPrivateProfileString(byte[] section, byte[] key, byte[] defValue, byte[] refValue, int size, string filePath);
        /// <summary>
        /// 读取指定INI文件。
        /// </summary>
        /// <param name="section">段落名称。</param>
        /// <param name="key">键名称。</param>
        /// <param name="defValue">未找到段落名称及键名称时默认值。</param>
        /// <param name="refValue">查询得到的字符串。</param>
        /// <param name="size">查询字符串的最大长度。</param>
        /// <param name="filePath">INI文件路径。</param>
        /// <returns></returns>
        [DllImport("kernel32")]
        public static extern int GetPrivateProfileString(string section, string key, byte[] defValue, byte[] refValue, int size, string filePath);
        /// <summary>
        /// 读取指定INI文件。
        /// </summary>
        /// <param name="section">段落名称。</param>
        /// <param name="key">键名称。</param>
        /// <param name="defVal">未找到段落名称及键名称时默认值。</param>
        /// <param name="retVal">查询得到的字符串。</param>
        /// <param name="size">查询字符串的最大长度。</param>
        /// <param name="filePath">INI文件路径。</param>
        /// <returns></returns>
        [DllImport("kernel32")]
        public static extern int GetPrivateProfileString(string section, string key, string defVal, byte[] retVal, int size, string filePath);
        /// <summary>
        /// 读取指定INI文件。
        /// </summary>
        /// <param name="section">段落名称。</param>
        /// <param name="key">键名称。</param>
        /// <param name="defVal">未找到段落名称及键名称时默认值。</param>
        /// <param name="retVal">查询得到的字符串。</param>
        /// <param name="size">查询字符串的最大长度。</param>
        /// <param name="filePath">INI文件路径。</param>
        /// <returns></returns>
        [DllImport("kernel32")]
        public static extern int GetPrivateProfileString(string section, string key, string defVal, StringBuilder retVal, int size, string filePath);
        #endregion
    }
}
