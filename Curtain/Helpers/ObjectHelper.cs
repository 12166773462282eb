using System;
using System.Data.Common;
using System.Reflection;

namespace Curtain.Helpers
{
    /// <summary>   Object助手. </summary>

    public static class ObjectHelper
    {
        /// <summary>
        /// Instance|Public restricts binding to public instance constructors; a type that has only
        /// non-public ones makes Activator throw MissingMethodException.
        /// </summary>
        private const BindingFlags I_BINDINGFLAGS = BindingFlags.Instance|BindingFlags.Public|BindingFlags.CreateInstance;
        /// <summary>   object为null或DBNull. </summary>
        ///
        /// <param name="value">    The value. </param>
        ///
        /// <returns>   true if it succeeds, false if it fails. </returns>
        public static bool IsNullOrDBNull(object value)
        {
            // DBNull.Value is a single shared instance, so a reference comparison is enough to
            // detect it.
            return (value == null || value == DBNull.Value);
        }
        /// <summary>   为object的创建,不能使用new初始化. </summary>
        /// <param name="type"> The type. </param>
        /// <param name="args"> A variable-length parameters list containing arguments. </param>
        /// <returns>   The new instance. </returns>
        public static System.Object CreateInstance(System.Type type, params object[] args)
        {
            // The constructor is chosen from the runtime types of args, using the default binder
            // (null) and the current culture (null).
            return System.Activator.CreateInstance(type, I_BINDINGFLAGS, null, args, null);
        }
        /// <summary>   为object的创建,不能使用new初始化. </summary>
        /// <typeparam name="T">    通用类型. </typeparam>
        /// <param name="args"> A variable-length parameters list containing arguments. </param>
        /// <returns>   The new instance. </returns>
        public static T CreateInstance<T>(params object[] args)
        {
            // typeof(T) is never null; for a value type T the cast unboxes Activator's boxed
            // result.
            return (T)CreateInstance(typeof(T), args);
        }
    }
}
