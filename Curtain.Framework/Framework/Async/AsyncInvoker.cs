/*
 * Wraps a delegate that takes zero or one argument, starts it through the delegate's BeginInvoke,
 * and passes its result to a callback when it ends. CallBack runs when the background call
 * completes. It first removes the invoker's factory entry, then, unless the invoker was cancelled,
 * ends the call with EndInvoke and hands the result to Callback, and finally clears IsDoing.
 * Cancelling does not stop the running method; it removes the entry and sets Cancel so that the
 * completion step skips Callback. The two classes differ only in whether an argument is passed.
 */
using System;
using System.Runtime.Remoting.Messaging;

namespace Curtain.Framework.Framework.Async
{
    public class AsyncInvoker<T> : IAsyncInvoker
    {
        /// <summary>
        /// Set by CancelInvoke and never cleared, so an instance delivers no result once it has
        /// been cancelled.
        /// </summary>
        public bool Cancel { get; private set; }
        public string Code { get; private set; }
        /// <summary>
        /// Set by AsyncFactory after construction. It stays null for invokers created directly,
        /// which then never touch the factory list.
        /// </summary>
        public string FactoryCode { get; internal set; }
        public bool IsDoing { get; private set; }
        public Func<T> Method { get; private set; }
        public Action<T> Callback { get; private set; }
        public IAsyncResult Result { get; private set; }

        public AsyncInvoker(string code, Func<T> method, Action<T> callback)
        {
            if (method == null)
            {
                throw new ArgumentNullException(nameof(method));
            }
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            Code = code;
            Method = method;
            Callback = callback;
        }

        /// <summary>
        /// Meets the interface's argument-taking form. The argument is ignored because Method takes
        /// none.
        /// </summary>
        public IAsyncResult Invoke(object arg)
        {
            return Invoke();
        }

        public IAsyncResult Invoke()
        {
            IsDoing = true;
            // CallBack runs on the thread that completes the asynchronous call, not on the
            // caller's thread. No state object is passed.
            Result = Method.BeginInvoke(CallBack, null);
            return Result;
        }

        public bool CancelInvoke()
        {
            try
            {
                // Removal sits in try so that IsDoing and Cancel are still set if it throws.
                if (FactoryCode != null)
                {
                    AsyncFactory.Remove(FactoryCode, this);
                }
            }
            finally
            {
                IsDoing = false;
                Cancel = true;
            }
            return true;
        }

        /// <summary>
        /// The entry is removed before Callback runs, so a new Invoke with the same key can start
        /// while Callback is still running.
        /// </summary>
        private void CallBack(IAsyncResult iar)
        {
            try
            {
                if (FactoryCode != null)
                {
                    AsyncFactory.Remove(FactoryCode, this);
                }
                if (Cancel || Callback == null)
                {
                    IsDoing = false;
                    return;
                }
                // The cast to AsyncResult reaches the delegate that BeginInvoke was called on,
                // which EndInvoke needs. EndInvoke also rethrows any exception that Method threw.
                var asyncResult = (AsyncResult)iar;
                T result = ((Func<T>)asyncResult.AsyncDelegate).EndInvoke(asyncResult);
                Callback(result);
            }
            finally
            {
                IsDoing = false;
            }
        }
    }

    public class AsyncInvoker<K, T> : IAsyncInvoker
    {
        public bool Cancel { get; private set; }
        public string Code { get; private set; }
        public string FactoryCode { get; internal set; }
        public bool IsDoing { get; private set; }
        public Func<K, T> Method { get; private set; }
        public Action<T> Callback { get; private set; }
        public IAsyncResult Result { get; private set; }

        public AsyncInvoker(string code, Func<K, T> method, Action<T> callback)
        {
            if (method == null)
            {
                throw new ArgumentNullException(nameof(method));
            }
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }
            Code = code;
            Method = method;
            Callback = callback;
        }

        /// <summary>
        /// A null or wrongly typed argument is replaced by default(K) rather than rejected.
        /// </summary>
        public IAsyncResult Invoke(object arg)
        {
            if (arg is K)
            {
                return Invoke((K)arg);
            }
            return Invoke(default(K));
        }

        public IAsyncResult Invoke(K arg)
        {
            IsDoing = true;
            Result = Method.BeginInvoke(arg, CallBack, null);
            return Result;
        }

        public bool CancelInvoke()
        {
            try
            {
                if (FactoryCode != null)
                {
                    AsyncFactory.Remove(FactoryCode, this);
                }
            }
            finally
            {
                IsDoing = false;
                Cancel = true;
            }
            return true;
        }

        /// <summary>
        /// Follows the same completion sequence as the single-type invoker, but ends the call as
        /// Func&lt;K, T&gt;.
        /// </summary>
        private void CallBack(IAsyncResult iar)
        {
            try
            {
                if (FactoryCode != null)
                {
                    AsyncFactory.Remove(FactoryCode, this);
                }
                if (Cancel || Callback == null)
                {
                    IsDoing = false;
                    return;
                }
                var asyncResult = (AsyncResult)iar;
                T result = ((Func<K, T>)asyncResult.AsyncDelegate).EndInvoke(asyncResult);
                Callback(result);
            }
            finally
            {
                IsDoing = false;
            }
        }
    }
}
