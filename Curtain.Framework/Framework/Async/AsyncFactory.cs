/*
 * Runs a delegate as a background call at most once per key at a time, and lets callers look that
 * call up, cancel it or poll it by key. The key joins the target method's namespace, its declaring
 * type name, the method name and an optional code, so the same method can run concurrently under
 * different codes. All access to the shared AsyncList happens under a lock on the dictionary
 * itself. Invokers delete their own entry through Remove when they finish or are cancelled.
 */
using System;
using System.Collections.Generic;

namespace Curtain.Framework.Framework.Async
{
    internal static class AsyncFactory
    {
        /// <summary>
        /// Example: method Load on type Store in namespace App with code "a" gives
        /// "App.Store.Load[a]"; a null code gives "App.Store.Load[]".
        /// </summary>
        private const string CODE_FORMAT = "{0}.{1}.{2}[{3}]";
        internal static Dictionary<string, IAsyncInvoker> AsyncList = new Dictionary<string, IAsyncInvoker>();
        /// <summary>
        /// If the key is already present, the running invoker is returned and method is not started
        /// again. The callback passed here is not attached to it either.
        /// </summary>
        public static IAsyncInvoker Invoke<T>(Func<T> method, Action<T> callback, string code = null)
        {
            string factoryCode = GetMethodCode(method.Method, code);
            lock (AsyncList)
            {
                if (AsyncList.ContainsKey(factoryCode))
                {
                    return AsyncList[factoryCode];
                }
                AsyncInvoker<T> invoker = new AsyncInvoker<T>(code, method, callback)
                {
                    FactoryCode = factoryCode
                };
                // The entry is added before Invoke and still inside the lock. A callback that
                // finishes at once therefore waits on the lock in Remove, then finds the entry and
                // deletes it.
                AsyncList.Add(factoryCode, invoker);
                invoker.Invoke();
                return invoker;
            }
        }
        public static IAsyncInvoker Invoke<K, T>(K arg, Func<K, T> method, Action<T> callback, string code = null)
        {
            string factoryCode = GetMethodCode(method.Method, code);
            lock (AsyncList)
            {
                if (AsyncList.ContainsKey(factoryCode))
                {
                    return AsyncList[factoryCode];
                }
                var invoker = new AsyncInvoker<K, T>(code, method, callback)
                {
                    FactoryCode = factoryCode
                };
                AsyncList.Add(factoryCode, invoker);
                // arg is used only when a new invoker is created. For a duplicate key the existing
                // invoker is returned and this argument is dropped.
                invoker.Invoke(arg);
                return invoker;
            }
        }


        public static IAsyncInvoker GetInvoker<T>(Func<T> method, string code = null)
        {
            return GetInvoker(GetMethodCode(method.Method, code));
        }

        public static IAsyncInvoker GetInvoker<K, T>(Func<K, T> method, string code = null)
        {
            return GetInvoker(GetMethodCode(method.Method, code));
        }

        public static IAsyncInvoker GetInvoker(string factoryCode)
        {
            lock (AsyncList)
            {
                if (AsyncList.ContainsKey(factoryCode))
                {
                    return AsyncList[factoryCode];
                }
                return null;
            }
        }
        public static bool Cancel<T>(Func<T> method, string code = null)
        {
            return Cancel(GetMethodCode(method.Method, code));
        }
        public static bool Cancel<K, T>(Func<K, T> method, string code = null)
        {
            return Cancel(GetMethodCode(method.Method, code));
        }
        public static bool Cancel(string factoryCode)
        {
            lock (AsyncList)
            {
                if (AsyncList.ContainsKey(factoryCode))
                {
                    AsyncList[factoryCode].CancelInvoke();
                    return true;
                }
                return false;
            }
        }
        public static bool? IsDoing<T>(Func<T> method, string code = null)
        {
            return IsDoing(GetMethodCode(method.Method, code));
        }
        public static bool? IsDoing<K, T>(Func<K, T> method, string code = null)
        {
            return IsDoing(GetMethodCode(method.Method, code));
        }
        /// <summary>
        /// Null means there is no entry under the key: the call was never started, has already
        /// finished or was cancelled.
        /// </summary>
        public static bool? IsDoing(string factoryCode)
        {
            lock (AsyncList)
            {
                if (AsyncList.ContainsKey(factoryCode))
                {
                    return AsyncList[factoryCode].IsDoing;
                }
                return null;
            }
        }
        /// <summary>
        /// 移除调用，其代码已被新的调用占用时保留新的调用
        /// </summary>
        internal static void Remove(string factoryCode, IAsyncInvoker invoker)
        {
            // GetInvoker takes the same lock again. A thread may re-enter a lock it already holds,
            // so this does not block.
            lock (AsyncList)
            {
                // The comparison is by reference, so an invoker that finishes or is cancelled
                // never deletes a newer invoker that took the same key after it left.
                if (GetInvoker(factoryCode) == invoker)
                {
                    AsyncList.Remove(factoryCode);
                }
            }
        }
        public static string GetMethodCode<T>(Func<T> method, string code = null)
        {
            return GetMethodCode(method.Method, code);
        }
        public static string GetMethodCode<K, T>(Func<K, T> method, string code = null)
        {
            return GetMethodCode(method.Method, code);
        }
        /// <summary>
        /// Both public GetMethodCode overloads and every key-based method go through this, so keys
        /// that callers build match the factory's own keys.
        /// </summary>
        private static string GetMethodCode(System.Reflection.MethodInfo method, string code = null)
        {
            return string.Format(CODE_FORMAT, method.DeclaringType.Namespace, method.DeclaringType.Name, method.Name, code);
        }
    }
}
