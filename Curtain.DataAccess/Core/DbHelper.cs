using System;
using System.Data;
using System.Data.Common;

namespace Curtain.DataAccess.Core
{
    /// <summary>
    /// 数据库特有的命令设置（如 Oracle 的按名称绑定）
    /// </summary>
    internal interface ICommandSetup
    {
        void Setup(DbCommand command);
    }

    /// <summary>
    /// 不需要特有设置的数据库
    /// </summary>
    internal struct NoCommandSetup : ICommandSetup
    {
        public void Setup(DbCommand command) { }
    }

    /// <summary>
    /// SqlHelpers 中五个数据库帮助类共用的实现：在数据访问对象的连接或事务上执行命令。
    /// 连接属于数据访问对象，这里不打开也不关闭；命令执行后参数从命令上摘下，
    /// 同一参数对象可再用于下一条命令（分页的计数与取数、*Foreach 的逐行执行）。
    /// </summary>
    /// <typeparam name="TConnection">连接类型</typeparam>
    /// <typeparam name="TTransaction">事务类型</typeparam>
    /// <typeparam name="TParameter">参数类型</typeparam>
    /// <typeparam name="TDataReader">Reader 类型</typeparam>
    /// <typeparam name="TDataAdapter">DataAdapter 类型</typeparam>
    /// <typeparam name="TCommandSetup">数据库特有的命令设置</typeparam>
    internal abstract class DbHelper<TConnection, TTransaction, TParameter, TDataReader, TDataAdapter, TCommandSetup>
        where TConnection : DbConnection
        where TTransaction : DbTransaction
        where TParameter : DbParameter
        where TDataReader : DbDataReader
        where TDataAdapter : DbDataAdapter, new()
        where TCommandSetup : struct, ICommandSetup
    {
        #region ExecuteNonQuery

        /// <summary>
        /// 执行语句，返回影响行数
        /// </summary>
        public static int ExecuteNonQuery(TConnection connection, int? commandTimeout, CommandType commandType, string commandText, params TParameter[] commandParameters)
        {
            return Execute(connection, null, commandTimeout, commandType, commandText, commandParameters, false, command => command.ExecuteNonQuery());
        }

        /// <summary>
        /// 在事务中执行语句，返回影响行数
        /// </summary>
        public static int ExecuteNonQuery(TTransaction transaction, int? commandTimeout, CommandType commandType, string commandText, params TParameter[] commandParameters)
        {
            return Execute(transaction.Connection, transaction, commandTimeout, commandType, commandText, commandParameters, false, command => command.ExecuteNonQuery());
        }

        #endregion

        #region ExecuteDataset

        /// <summary>
        /// 执行语句，返回填充后的数据集
        /// </summary>
        public static DataSet ExecuteDataset(TConnection connection, int? commandTimeout, CommandType commandType, string commandText, params TParameter[] commandParameters)
        {
            return Execute(connection, null, commandTimeout, commandType, commandText, commandParameters, false, command => Fill(command, new DataSet()));
        }

        /// <summary>
        /// 在事务中执行语句，返回填充后的数据集
        /// </summary>
        public static DataSet ExecuteDataset(TTransaction transaction, int? commandTimeout, CommandType commandType, string commandText, params TParameter[] commandParameters)
        {
            return Execute(transaction.Connection, transaction, commandTimeout, commandType, commandText, commandParameters, false, command => Fill(command, new DataSet()));
        }

        #endregion

        #region ExecuteDatatable

        /// <summary>
        /// 执行语句，返回第一个结果的数据表
        /// </summary>
        public static DataTable ExecuteDatatable(TConnection connection, int? commandTimeout, CommandType commandType, string commandText, params TParameter[] commandParameters)
        {
            return Execute(connection, null, commandTimeout, commandType, commandText, commandParameters, false, command => Fill(command, new DataTable()));
        }

        /// <summary>
        /// 在事务中执行语句，返回第一个结果的数据表
        /// </summary>
        public static DataTable ExecuteDatatable(TTransaction transaction, int? commandTimeout, CommandType commandType, string commandText, params TParameter[] commandParameters)
        {
            return Execute(transaction.Connection, transaction, commandTimeout, commandType, commandText, commandParameters, false, command => Fill(command, new DataTable()));
        }

        #endregion

        #region ExecuteReader

        /// <summary>
        /// 执行语句，返回 Reader（关闭 Reader 不关闭连接）
        /// </summary>
        public static TDataReader ExecuteReader(TConnection connection, int? commandTimeout, CommandType commandType, string commandText, params TParameter[] commandParameters)
        {
            return Execute(connection, null, commandTimeout, commandType, commandText, commandParameters, true, command => (TDataReader)command.ExecuteReader());
        }

        /// <summary>
        /// 在事务中执行语句，返回 Reader（关闭 Reader 不关闭连接）
        /// </summary>
        public static TDataReader ExecuteReader(TTransaction transaction, int? commandTimeout, CommandType commandType, string commandText, params TParameter[] commandParameters)
        {
            return Execute(transaction.Connection, transaction, commandTimeout, commandType, commandText, commandParameters, true, command => (TDataReader)command.ExecuteReader());
        }

        #endregion

        #region ExecuteScalar

        /// <summary>
        /// 执行语句，返回第一行第一列
        /// </summary>
        public static object ExecuteScalar(TConnection connection, int? commandTimeout, CommandType commandType, string commandText, params TParameter[] commandParameters)
        {
            return Execute(connection, null, commandTimeout, commandType, commandText, commandParameters, false, command => command.ExecuteScalar());
        }

        /// <summary>
        /// 在事务中执行语句，返回第一行第一列
        /// </summary>
        public static object ExecuteScalar(TTransaction transaction, int? commandTimeout, CommandType commandType, string commandText, params TParameter[] commandParameters)
        {
            return Execute(transaction.Connection, transaction, commandTimeout, commandType, commandText, commandParameters, false, command => command.ExecuteScalar());
        }

        #endregion

        /// <summary>
        /// 创建命令，执行，再把参数从命令上摘下
        /// </summary>
        /// <param name="keepCommand">Reader 仍在使用命令时为 true，不释放命令</param>
        private static TResult Execute<TResult>(DbConnection connection, DbTransaction transaction, int? commandTimeout, CommandType commandType, string commandText, TParameter[] commandParameters, bool keepCommand, Func<DbCommand, TResult> execute)
        {
            DbCommand command = connection.CreateCommand();
            try
            {
                command.Transaction = transaction;
                command.CommandType = commandType;
                command.CommandText = commandText;
                if (commandTimeout.HasValue)
                {
                    command.CommandTimeout = commandTimeout.Value;
                }
                default(TCommandSetup).Setup(command);
                if (commandParameters != null)
                {
                    foreach (TParameter parameter in commandParameters)
                    {
                        if ((parameter.Direction == ParameterDirection.Input || parameter.Direction == ParameterDirection.InputOutput) && parameter.Value == null)
                        {
                            parameter.Value = DBNull.Value;
                        }
                        command.Parameters.Add(parameter);
                    }
                }
                return execute(command);
            }
            finally
            {
                command.Parameters.Clear();
                if (!keepCommand)
                {
                    command.Dispose();
                }
            }
        }

        private static T Fill<T>(DbCommand command, T target)
        {
            using (TDataAdapter adapter = new TDataAdapter())
            {
                adapter.SelectCommand = command;
                if (target is DataSet dataSet)
                {
                    adapter.Fill(dataSet);
                }
                else
                {
                    adapter.Fill(target as DataTable);
                }
                adapter.SelectCommand = null;
            }
            return target;
        }
    }
}
