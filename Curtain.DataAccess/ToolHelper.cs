/*
 * Sends a debug line, stamped with the time and the source's runtime type, to Trace.
 */
using System;
using System.Diagnostics;

namespace Curtain.DataAccess
{
    internal class ToolHelper
    {
        public static void WriteLine_Debug(object source, string message)
        {
            Trace.WriteLine($"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.ffffff}][{source.GetType()}] : {message}");
        }
    }
}
