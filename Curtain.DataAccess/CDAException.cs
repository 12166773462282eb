/*
 * Defines an abstract base for data access exceptions and two subclasses: one for SQL errors and
 * one for illegal DbCode operations. The base constructor builds its own message text, appending
 * the inner exception's type and message, and writes it to ToolHelper.WriteLine_Debug. Message
 * then returns that combined text.
 */
using System;

namespace Curtain.DataAccess
{
    /// <summary>
    /// 访问类异常
    /// </summary>
    public abstract class CDAException : Exception
    {
        private readonly string _message;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="message"></param>
        public CDAException(string message, Exception innerException = null)
            : base(message)
        {
            // Only the message string goes to base(message); the inner exception object itself is
            // not handed on, so its details survive only in the text built here.
            this._message = message;
            if (innerException != null)
            {
                // For example, message "Timeout" with an inner InvalidOperationException "bad
                // state" becomes "Timeout", a newline, then "System.InvalidOperationException: bad
                // state".
                this._message += string.Concat(Environment.NewLine, innerException.GetType().ToString(), ": ", innerException.Message);
            }
            // This runs after _message is complete, because Message reads _message and would
            // otherwise log text without the inner exception.
            ToolHelper.WriteLine_Debug(this, Message ?? "");
        }

        /// <summary>
        /// 获取描述当前异常的消息。
        /// </summary>
        /// <returns>
        /// 描述当前异常的消息，包含内部异常的类型和消息。
        /// </returns>
        /// <filterpriority>1</filterpriority>
        public override string Message
        {
            get
            {
                return this._message;
            }
        }
    }

    /// <summary>
    /// Sql引发的访问类异常
    /// </summary>
    public class CDASQLException : CDAException
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="message"></param>
        public CDASQLException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// 非法DbCode操作引发的异常
    /// </summary>
    public class CDANonSQLException : CDAException
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="message"></param>
        public CDANonSQLException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
