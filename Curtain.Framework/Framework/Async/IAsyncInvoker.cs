/*
 * Describes an invoker that starts work from one argument, reports whether it is running, exposes
 * its result, and can cancel.
 */
using System;

namespace Curtain.Framework.Framework.Async
{
    interface IAsyncInvoker
    {
        string Code { get; }
        string FactoryCode { get; }
        bool IsDoing { get; }
        IAsyncResult Result { get; }
        IAsyncResult Invoke(object arg);
        bool CancelInvoke();
    }
}
