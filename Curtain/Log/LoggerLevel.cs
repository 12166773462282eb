/*
 * Log severity bit flags; ALL combines the five levels, None selects none.
 */
using System;

namespace Curtain.Log
{
    [Flags]
    public enum LoggerLevel
    {
        None = 0,

        Error = 1,

        Warn = 2,

        Debug = 4,

        Trace = 8,

        Info = 16,

        ALL = Error | Warn | Debug | Trace | Info
    }
}
