using System;
using System.Diagnostics;

namespace Curtain.DataAccess
{
    internal class ToolHelper
    {
        public static void WriteLine_Debug(object soure, string message)
        {
            Trace.WriteLine($"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.ffffff}][{soure.GetType()}] : {message}");
        }
    }
}
