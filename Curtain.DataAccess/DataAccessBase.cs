/*
 * Provides the connection and transaction lifecycle shared by provider-specific data access
 * classes, which supply InitDataBase and GetNewConnection. One DbConnection is created lazily on
 * the first Open, reused by later calls, and released by Dispose. Transaction holds the single
 * transaction this object tracks and is cleared by commit, rollback, close and dispose. Failures
 * while opening, committing, rolling back or closing are rethrown wrapped in CDANonSQLException.
 * The Execute overloads only choose CommandType.Text or StoredProcedure and funnel into one
 * virtual overload per result kind, and ExecuteScalar<T> converts the raw scalar to the requested
 * type.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Curtain.DataAccess
{
    /// <summary>
    /// 实现 <c>IDataAccess</c> 接口的数据库访问类的基类。
    /// </summary>
    public abstract class DataAccessBase : IDataAccessBase, IDisposable
    {
        /// <summary>
        /// Created on the first Open through GetNewConnection and set back to null only by Dispose.
        /// </summary>
        private DbConnection _connection;
        private string _connectionString;

        /// <summary>
        /// 初始化数据库访问类
        /// </summary>
        protected abstract void InitDataBase();

        /// <summary>
        /// 创建数据库连接
        /// </summary>
        protected abstract DbConnection GetNewConnection();

        /// <summary>
        /// 数据库类型
        /// </summary>
        public DataBaseType DataBaseType { get; protected set; }

        /// <summary>
        /// 连接字符串
        /// </summary>
        public string ConnectionString
        {
            get { return _connectionString; }
            protected set { _connectionString = value; }
        }

        /// <summary>
        /// 数据库连接状态
        /// </summary>
        public ConnectionState ConnState {
            // A connection that was never created, or has been disposed, reports Closed.
            get { return this._connection?.State ?? ConnectionState.Closed; }
        }

        /// <summary>
        /// 连接
        /// </summary>
        public DbConnection Connection
        {
            // Null before the first Open and again after Dispose.
            get { return _connection; }
        }

        /// <summary>
        /// 事务
        /// </summary>
        public DbTransaction Transaction { get; private set; }

        /// <summary>
        /// 超时时间
        /// </summary>
        public int? CommandTimeout { get; set; }

        /// <summary>
        /// 命令参数前导符
        /// </summary>
        public char ParameterPrefix { get; protected set; }

        /// <summary>
        /// 需要回溯
        /// </summary>
        public bool NeedRollback { get; set; }

        /// <summary>
        /// 实现 DataAccessBase 类的新实例 <c>DataAccessBase</c> 接口的数据库访问类。
        /// </summary>
        public DataAccessBase()
        {
            // Set before InitDataBase runs, so a derived initializer can replace the prefix.
            this.ParameterPrefix = '@';
            ToolHelper.WriteLine_Debug(this, "create DataAccess");
            // This virtual call runs inside the base constructor, before the derived constructor
            // body, so InitDataBase cannot rely on state the derived constructor assigns.
            this.InitDataBase();
        }

        /// <summary>
        /// 初始化实现 DataAccessBase 类的新实例 <c>DataAccessBase</c> 连接字符串。
        /// </summary>
        /// <param name="connectionString">连接字符串</param>
        public DataAccessBase(string connectionString)
            : this()
        {
            // Runs after this() has already called InitDataBase, so the connection string is not
            // yet set during initialization; an empty string is refused with the same
            // ArgumentNullException as null.
            if (connectionString == null || connectionString.Length == 0)
            {
                throw new ArgumentNullException("connectionString");
            }
            this._connectionString = connectionString;
        }


        /// <summary>
        /// 打开连接
        /// </summary>
        /// <param name="connectionString">连接字符串</param>
        /// <param name="beginTransaction">是否开启事务</param>
        public virtual void Open(string connectionString, bool beginTransaction = false)
        {
            // Checked before anything is stored, so a null or empty string leaves the previous
            // connection string in place.
            if (connectionString == null || connectionString.Length == 0)
            {
                throw new ArgumentNullException("connectionString");
            }
            this._connectionString = connectionString;
            // Only a closed connection takes the new string; an open one keeps its current string
            // while ConnectionString already reports the new one.
            if (this._connection != null && this._connection.State == ConnectionState.Closed)
            {
                this._connection.ConnectionString = connectionString;
            }
            // The parameterless path checks the string again and then creates, repairs or opens
            // the connection.
            Open(beginTransaction);
        }

        /// <summary>
        /// 打开连接
        /// </summary>
        /// <param name="beginTransaction">是否开启事务</param>
        public virtual void Open(bool beginTransaction = false)
        {
            if (this._connectionString == null || this._connectionString.Length == 0)
            {
                // Thrown before the try block, so it reaches the caller as ArgumentNullException,
                // not wrapped in CDANonSQLException.
                throw new ArgumentNullException("ConnectionString");
            }
            try
            {
                if (this._connection == null)
                {
                    ToolHelper.WriteLine_Debug(this, "new connection");
                    // Created once and kept in the field for all later Open calls.
                    this._connection = this.GetNewConnection();
                }

                if (this._connection.State == ConnectionState.Broken)
                {
                    // A broken connection is closed first, so the Closed check below reopens it
                    // within the same call.
                    this._connection.Close();
                }
                // An already open connection is left alone, so repeated Open calls do not reopen
                // or reset it.
                if (this._connection.State == ConnectionState.Closed)
                {
                    ToolHelper.WriteLine_Debug(this, "open connection");
                    this._connection.Open();
                    ToolHelper.WriteLine_Debug(this, "connection is opened");
                }

                if (beginTransaction)
                {
                    // On failure BeginTransactionCore has already closed the connection, and the
                    // CDANonSQLException it throws is caught by one of the handlers below and
                    // wrapped again.
                    this.BeginTransactionCore();
                }
            }
            catch (InvalidOperationException ex)
            {
                // Handlers are tried in order: InvalidOperationException, then ArgumentException,
                // then any other exception. Each wrapper keeps the original exception as its inner
                // exception.
                throw new CDANonSQLException("未指定数据源、服务器或连接已打开，不能打开连接。", ex);
            }
            catch (ArgumentException ex)
            {
                throw new CDANonSQLException("数据库连接参数错误，不能打开连接。", ex);
            }
            catch (Exception ex)
            {
                throw new CDANonSQLException("打开数据库连接时出现异常。", ex);
            }
        }

        /// <summary>
        /// 开始事务
        /// </summary>
        /// <returns></returns>
        public virtual DbTransaction BeginTransaction()
        {
            // Calls Open without the transaction flag, so the connection is opened if needed and
            // only the call below starts a transaction.
            this.Open();
            return this.BeginTransactionCore();
        }

        /// <summary>
        /// 开始事务
        /// </summary>
        /// <returns></returns>
        protected virtual DbTransaction BeginTransactionCore()
        {
            try
            {
                ToolHelper.WriteLine_Debug(this, "begin transaction");
                // Replaces any earlier Transaction reference; the object tracks just one
                // transaction at a time.
                this.Transaction = this._connection.BeginTransaction();
                ToolHelper.WriteLine_Debug(this, "transaction is ok");
                return this.Transaction;
            }
            catch (Exception exception)
            {
                // Closing also clears Transaction in Close's finally block; if Close itself
                // throws, its CDANonSQLException leaves the method instead of this one.
                this.Close();
                throw new CDANonSQLException("开始数据库事物时出现异常。", exception);
            }
        }

        /// <summary>
        /// 事务保存点
        /// </summary>
        /// <param name="savepointName"></param>
        public virtual void SavePoint(string savepointName)
        {
            // The base class has no savepoint support; this method and the named Rollback overload
            // throw NotImplementedException with the savepoint name in the message.
            throw new NotImplementedException("SavePoint:" + savepointName);
        }

        /// <summary>
        /// 事务回滚保存点
        /// </summary>
        /// <param name="savepointName"></param>
        public virtual void Rollback(string savepointName)
        {
            throw new NotImplementedException("Rollback:" + savepointName);
        }

        /// <summary>
        /// 事务回滚
        /// </summary>
        public virtual void Rollback()
        {
            // Rolling back without an active transaction is an error, not a no-op.
            if (this.Transaction == null)
            {
                throw new CDANonSQLException("此连接未开启事务，不能回滚。");
            }

            try
            {
                ToolHelper.WriteLine_Debug(this, "rollback transaction");
                this.Transaction.Rollback();
                // Cleared only after Rollback succeeds; if Rollback throws, Transaction stays set
                // and the error is wrapped below.
                this.Transaction = null;
                ToolHelper.WriteLine_Debug(this, "transaction is rollbacked");
            }
            catch (Exception exception)
            {
                throw new CDANonSQLException("回滚数据库事物时出现异常。", exception);
            }
        }

        /// <summary>
        /// 事务提交
        /// </summary>
        public virtual void Commit()
        {
            if (this.Transaction == null)
            {
                throw new CDANonSQLException("此连接未开启事务，不能提交。");
            }

            try
            {
                ToolHelper.WriteLine_Debug(this, "commit transaction");
                this.Transaction.Commit();
                // Cleared only after Commit succeeds; a failed commit leaves Transaction set, so
                // the caller can still roll back.
                this.Transaction = null;
                ToolHelper.WriteLine_Debug(this, "transaction is commited");
            }
            catch (Exception exception)
            {
                throw new CDANonSQLException("提交数据库事物时出现异常。", exception);
            }
        }

        /// <summary>
        /// 关闭连接
        /// </summary>
        public virtual void Close()
        {
            // Transaction is only ever set on an existing connection, so with no connection it is
            // already null and returning early loses nothing.
            if (this._connection == null)
            {
                return;
            }

            try
            {
                // Open and broken connections are both closed; a connection that is already closed
                // is skipped.
                if (this._connection.State != ConnectionState.Closed)
                {
                    ToolHelper.WriteLine_Debug(this, "close connection");
                    this._connection.Close();
                    ToolHelper.WriteLine_Debug(this, "connection is closed");
                }
            }
            catch (Exception exception)
            {
                // The provider exception becomes the inner exception, and Transaction is still
                // cleared by the finally block.
                throw new CDANonSQLException("关闭数据库连接时出现异常。", exception);
            }
            finally
            {
                // Runs even when closing throws. The DbTransaction object is dropped here but not
                // disposed.
                this.Transaction = null;
            }
        }


        /// <summary>
        /// 释放由 <see cref="DataAccessBase" /> 使用的所有资源。
        /// </summary>
        /// <filterpriority>2</filterpriority>
        public virtual void Dispose()
        {
            // A never-opened instance only drops its transaction reference.
            if (this._connection == null)
            {
                this.Transaction = null;
                return;
            }

            try
            {
                // Close runs first, so the connection is closed and Transaction reset before the
                // connection object is disposed.
                this.Close();
                ToolHelper.WriteLine_Debug(this, "dispose connection");
                this._connection.Dispose();
                ToolHelper.WriteLine_Debug(this, "connection is disposed");
            }
            catch
            {
            }
            finally
            {
                // Errors from Close or Dispose are swallowed by the empty catch, and these fields
                // are nulled in any case, so a later Open builds a new connection through
                // GetNewConnection.
                this._connection = null;
                this.Transaction = null;
            }
        }

        #region ExecuteNonQuery

        /// <summary>
        /// 执行sql语句，
        /// </summary>
        /// <param name="sqlText">sql语句</param>
        /// <param name="parameters">语句参数</param>
        /// <returns>影响行数</returns>
        public virtual int ExecuteNonQuery(string sqlText, params CDAParameter[] parameters)
        {
            // Every ExecuteNonQuery overload ends in the one taking a CommandType, so overriding
            // that overload covers them all.
            return this.ExecuteNonQuery(sqlText, CommandType.Text, parameters);
        }

        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="spName">存储过程名</param>
        /// <param name="parameters">存储过程参数</param>
        /// <returns>影响行数</returns>
        public virtual int ExecuteSPNonQuery(string spName, params CDAParameter[] parameters)
        {
            // StoredProcedure makes the provider treat spName as a procedure name, not as SQL
            // text.
            return this.ExecuteNonQuery(spName, CommandType.StoredProcedure, parameters);
        }

        /// <summary>
        /// 执行语句
        /// </summary>
        /// <param name="commandText">语句文本</param>
        /// <param name="commandType">语句类型</param>
        /// <param name="parameters">语句参数</param>
        /// <returns>影响行数</returns>
        public virtual int ExecuteNonQuery(string commandText, CommandType commandType, params CDAParameter[] parameters)
        {
            // The base version returns 0 without running anything.
            return 0;
        }
        #endregion

        #region ExecuteDataset

        /// <summary>
        /// 执行sql语句，
        /// </summary>
        /// <param name="sqlText">sql语句</param>
        /// <param name="parameters">语句参数</param>
        /// <returns>填充后的数据集</returns>
        public virtual DataSet ExecuteDataset(string sqlText, params CDAParameter[] parameters)
        {
            // The cast selects the overload that takes table names, with null meaning that no
            // table names are given.
            return this.ExecuteDataset(sqlText, CommandType.Text, (string[])null, parameters);
        }

        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="spName">存储过程名</param>
        /// <param name="parameters">存储过程参数</param>
        /// <returns>填充后的数据集</returns>
        public virtual DataSet ExecuteSPDataset(string spName, params CDAParameter[] parameters)
        {
            return this.ExecuteDataset(spName, CommandType.StoredProcedure, (string[])null, parameters);
        }

        /// <summary>
        /// 执行语句
        /// </summary>
        /// <param name="commandText">语句文本</param>
        /// <param name="commandType">语句类型</param>
        /// <param name="parameters">语句参数</param>
        /// <returns>填充后的数据集</returns>
        public virtual DataSet ExecuteDataset(string commandText, CommandType commandType, params CDAParameter[] parameters)
        {
            return this.ExecuteDataset(commandText, commandType, (string[])null, parameters);
        }

        /// <summary>
        /// 执行sql语句，
        /// </summary>
        /// <param name="sqlText">sql语句</param>
        /// <param name="tableNames">数据集生成后的表名数组，需与数据集中填充的数据表顺序相同</param>
        /// <param name="parameters">语句参数</param>
        /// <returns>填充后的数据集</returns>
        public virtual DataSet ExecuteDataset(string sqlText, string[] tableNames, params CDAParameter[] parameters)
        {
            return this.ExecuteDataset(sqlText, CommandType.Text, tableNames, parameters);
        }

        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="spName">存储过程名</param>
        /// <param name="tableNames">数据集生成后的表名数组，需与数据集中填充的数据表顺序相同</param>
        /// <param name="parameters">存储过程参数</param>
        /// <returns>填充后的数据集</returns>
        public virtual DataSet ExecuteSPDataset(string spName, string[] tableNames, params CDAParameter[] parameters)
        {
            return this.ExecuteDataset(spName, CommandType.StoredProcedure, tableNames, parameters);
        }

        /// <summary>
        /// 执行语句
        /// </summary>
        /// <param name="commandText">语句文本</param>
        /// <param name="commandType">语句类型</param>
        /// <param name="tableNames">数据集生成后的表名数组，需与数据集中填充的数据表顺序相同</param>
        /// <param name="parameters">语句参数</param>
        /// <returns>填充后的数据集</returns>
        public virtual DataSet ExecuteDataset(string commandText, CommandType commandType, string[] tableNames, params CDAParameter[] parameters)
        {
            // The base version returns null; all six ExecuteDataset overloads end here.
            return null;
        }
        #endregion

        #region ExecuteDatatable

        /// <summary>
        /// 执行sql语句
        /// </summary>
        /// <param name="sqlText">sql语句</param>
        /// <param name="parameters">语句参数</param>
        /// <returns>数据表</returns>
        public virtual DataTable ExecuteDatatable(string sqlText, params CDAParameter[] parameters)
        {
            // Null goes to the tableName parameter of the four-argument overload.
            return this.ExecuteDatatable(sqlText, CommandType.Text, null, parameters);
        }

        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="spName">存储过程名</param>
        /// <param name="parameters">存储过程参数</param>
        /// <returns>数据表</returns>
        public virtual DataTable ExecuteSPDatatable(string spName, params CDAParameter[] parameters)
        {
            return this.ExecuteDatatable(spName, CommandType.StoredProcedure, null, parameters);
        }

        /// <summary>
        /// 执行语句
        /// </summary>
        /// <param name="commandText">语句文本</param>
        /// <param name="commandType">语句类型</param>
        /// <param name="parameters">语句参数</param>
        /// <returns>数据表</returns>
        public virtual DataTable ExecuteDatatable(string commandText, CommandType commandType, params CDAParameter[] parameters)
        {
            return this.ExecuteDatatable(commandText, commandType, null, parameters);
        }

        /// <summary>
        /// 执行sql语句，
        /// </summary>
        /// <param name="sqlText">sql语句</param>
        /// <param name="tableName">数据集生成后的表名，需与数据集中填充的数据表顺序相同</param>
        /// <param name="parameters">语句参数</param>
        /// <returns>填充后的数据表</returns>
        public virtual DataTable ExecuteDatatable(string sqlText, string tableName, params CDAParameter[] parameters)
        {
            return this.ExecuteDatatable(sqlText, CommandType.Text, tableName, parameters);
        }

        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="spName">存储过程名</param>
        /// <param name="tableName">数据集生成后的表名，需与数据集中填充的数据表顺序相同</param>
        /// <param name="parameters">存储过程参数</param>
        /// <returns>填充后的数据表</returns>
        public virtual DataTable ExecuteSPDatatable(string spName, string tableName, params CDAParameter[] parameters)
        {
            return this.ExecuteDatatable(spName, CommandType.StoredProcedure, tableName, parameters);
        }

        /// <summary>
        /// 执行语句
        /// </summary>
        /// <param name="commandText">语句文本</param>
        /// <param name="commandType">语句类型</param>
        /// <param name="tableName">数据集生成后的表名，需与数据集中填充的数据表顺序相同</param>
        /// <param name="parameters">语句参数</param>
        /// <returns>填充后的数据表</returns>
        public virtual DataTable ExecuteDatatable(string commandText, CommandType commandType, string tableName, params CDAParameter[] parameters)
        {
            // The base version returns null; every ExecuteDatatable overload ends here.
            return null;
        }
        #endregion

        #region ExecuteReader

        /// <summary>
        /// 执行sql语句，
        /// </summary>
        /// <param name="sqlText">sql语句</param>
        /// <param name="parameters">语句参数</param>
        /// <returns>Reader</returns>
        public virtual DbDataReader ExecuteReader(string sqlText, params CDAParameter[] parameters)
        {
            return this.ExecuteReader(sqlText, CommandType.Text, parameters);
        }

        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="spName">存储过程名</param>
        /// <param name="parameters">存储过程参数</param>
        /// <returns>Reader</returns>
        public virtual DbDataReader ExecuteSPReader(string spName, params CDAParameter[] parameters)
        {
            return this.ExecuteReader(spName, CommandType.StoredProcedure, parameters);
        }

        /// <summary>
        /// 执行语句
        /// </summary>
        /// <param name="commandText">语句文本</param>
        /// <param name="commandType">语句类型</param>
        /// <param name="parameters">语句参数</param>
        /// <returns>Reader</returns>
        public virtual DbDataReader ExecuteReader(string commandText, CommandType commandType, params CDAParameter[] parameters)
        {
            // The base version returns null; ExecuteReader and ExecuteSPReader both end here.
            return null;
        }
        #endregion

        #region ExecuteScalar

        /// <summary>
        /// 执行sql语句，
        /// </summary>
        /// <param name="sqlText">sql语句</param>
        /// <param name="parameters">语句参数</param>
        /// <returns>单值,没有返回null</returns>
        public virtual object ExecuteScalar(string sqlText, params CDAParameter[] parameters)
        {
            return this.ExecuteScalar(sqlText, CommandType.Text, parameters);
        }

        /// <summary>
        ///  执行存储过程,返回单值
        /// </summary>
        /// <param name="spName">存储过程名</param>
        /// <param name="parameters">存储过程参数</param>
        /// <returns>单值,没有返回null</returns>
        public virtual object ExecuteSPScalar(string spName, params CDAParameter[] parameters)
        {
            return this.ExecuteScalar(spName, CommandType.StoredProcedure, parameters);
        }

        /// <summary>
        /// 执行语句,返回单值
        /// </summary>
        /// <param name="commandText">语句文本</param>
        /// <param name="commandType">语句类型</param>
        /// <param name="parameters">语句参数</param>
        /// <returns>第一个单值</returns>
        public virtual object ExecuteScalar(string commandText, CommandType commandType, params CDAParameter[] parameters)
        {
            // The base version returns null; the untyped scalar overloads end here, and every
            // ExecuteScalar<T> call reaches it as well.
            return null;
        }

        /// <summary>
        /// 执行sql语句，返回单值
        /// </summary>
        /// <param name="sqlText">sql语句</param>
        /// <param name="parameters">语句参数</param>
        /// <returns>单值,没有返回null</returns>
        public virtual T ExecuteScalar<T>(string sqlText, params CDAParameter[] parameters)
        {

            // Goes to the generic overload that takes a CommandType, which does the conversion.
            return ExecuteScalar<T>(sqlText, CommandType.Text, parameters);
        }

        /// <summary>
        /// 执行存储过程,返回单值
        /// </summary>
        /// <param name="spName">存储过程名</param>
        /// <param name="parameters">存储过程参数</param>
        /// <returns>单值,没有返回null</returns>
        public virtual T ExecuteSPScalar<T>(string spName, params CDAParameter[] parameters)
        {
            return ExecuteScalar<T>(spName, CommandType.StoredProcedure, parameters);
        }

        /// <summary>
        /// 执行语句,返回单值
        /// </summary>
        /// <param name="commandText">语句文本</param>
        /// <param name="commandType">语句类型</param>
        /// <param name="parameters">语句参数</param>
        /// <returns>第一个单值</returns>
        public virtual T ExecuteScalar<T>(string commandText, CommandType commandType, params CDAParameter[] parameters)
        {
            // Fetches the raw value through the untyped virtual overload, so an override of that
            // one serves the typed calls too.
            object value = ExecuteScalar(commandText, commandType, parameters);
            // Both null and DBNull become default(T): 0 for int, null for int? or string.
            if (value == null || value is DBNull)
            {
                return default(T);
            }

            // A value already of type T is returned unchanged; otherwise it is converted to T, or
            // to T's underlying type when T is Nullable. For T = int?, a long 5 is not an int?, so
            // it becomes int 5 and is then unboxed as int?. A value that does not implement
            // IConvertible makes Convert.ChangeType throw InvalidCastException.
            return value is T result ? result : (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        }
        #endregion
    }
}
