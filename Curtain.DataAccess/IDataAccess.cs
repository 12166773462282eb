/*
 * Declares the public contracts of the data access layer and two helpers that detach provider
 * parameters. IDataAccessBase lists the connection, transaction and Execute members that
 * DataAccessBase implements. IDataAccess extends it with insert, update, sequence, paging and
 * parameter-naming operations. ClearDbParameter sets each CDAParameter's DbParameter to null,
 * after which its Value, Size and Direction are read from the parameter's own fields again.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Curtain.DataAccess
{
    /// <summary>
    /// 参数扩展方法
    /// </summary>
    public static class CDAExtension
    {
        /// <summary>
        /// 清除 DbParameter
        /// </summary>
        /// <param name="list"></param>
        public static void ClearDbParameter(this System.Collections.Generic.List<CDAParameter> list)
        {
            // A null list makes the foreach throw NullReferenceException, and a null element
            // throws when its DbParameter is assigned.
            foreach (var item in list)
            {
                // From here on, Value returns the last value set through CDAParameter, not
                // anything the provider later wrote into the detached DbParameter, such as an
                // output value.
                item.DbParameter = null;
            }
        }

        /// <summary>
        /// 清除 DbParameter
        /// </summary>
        /// <param name="list"></param>
        public static void ClearDbParameter(this CDAParameter[] list)
        {
            // Same as the List overload, for arrays such as those passed to the params Execute
            // methods.
            foreach (var item in list)
            {
                item.DbParameter = null;
            }
        }
    }

    /// <summary>
    /// 数据库访问基础接口（<see cref="DataAccessBase"/> 的公开成员）
    /// </summary>
    public interface IDataAccessBase : IDisposable
    {
        /// <summary>
        /// Read-only here, although DataAccessBase has protected setters, so callers using only
        /// this interface cannot change it.
        /// </summary>
        DataBaseType DataBaseType { get; }
        string ConnectionString { get; }
        ConnectionState ConnState { get; }
        DbConnection Connection { get; }
        DbTransaction Transaction { get; }
        int? CommandTimeout { get; set; }
        char ParameterPrefix { get; }
        bool NeedRollback { get; set; }

        /// <summary>
        /// Default argument values come from the declaration the call is compiled against, so a
        /// call through this interface uses the false declared here.
        /// </summary>
        void Open(string connectionString, bool beginTransaction = false);
        void Open(bool beginTransaction = false);
        DbTransaction BeginTransaction();
        /// <summary>
        /// DataAccessBase implements this and the named Rollback by throwing
        /// NotImplementedException.
        /// </summary>
        void SavePoint(string savepointName);
        void Rollback(string savepointName);
        /// <summary>
        /// Rollback and Commit need an active Transaction; DataAccessBase throws CDANonSQLException
        /// when there is none.
        /// </summary>
        void Rollback();
        void Commit();
        void Close();

        int ExecuteNonQuery(string sqlText, params CDAParameter[] parameters);
        int ExecuteSPNonQuery(string spName, params CDAParameter[] parameters);
        /// <summary>
        /// The members in each Execute group differ only in CommandType and table names; in
        /// DataAccessBase each group funnels into the member that takes a CommandType.
        /// </summary>
        int ExecuteNonQuery(string commandText, CommandType commandType, params CDAParameter[] parameters);

        DataSet ExecuteDataset(string sqlText, params CDAParameter[] parameters);
        DataSet ExecuteSPDataset(string spName, params CDAParameter[] parameters);
        DataSet ExecuteDataset(string commandText, CommandType commandType, params CDAParameter[] parameters);
        DataSet ExecuteDataset(string sqlText, string[] tableNames, params CDAParameter[] parameters);
        DataSet ExecuteSPDataset(string spName, string[] tableNames, params CDAParameter[] parameters);
        DataSet ExecuteDataset(string commandText, CommandType commandType, string[] tableNames, params CDAParameter[] parameters);

        DataTable ExecuteDatatable(string sqlText, params CDAParameter[] parameters);
        DataTable ExecuteSPDatatable(string spName, params CDAParameter[] parameters);
        DataTable ExecuteDatatable(string commandText, CommandType commandType, params CDAParameter[] parameters);
        DataTable ExecuteDatatable(string sqlText, string tableName, params CDAParameter[] parameters);
        DataTable ExecuteSPDatatable(string spName, string tableName, params CDAParameter[] parameters);
        DataTable ExecuteDatatable(string commandText, CommandType commandType, string tableName, params CDAParameter[] parameters);

        DbDataReader ExecuteReader(string sqlText, params CDAParameter[] parameters);
        DbDataReader ExecuteSPReader(string spName, params CDAParameter[] parameters);
        DbDataReader ExecuteReader(string commandText, CommandType commandType, params CDAParameter[] parameters);

        object ExecuteScalar(string sqlText, params CDAParameter[] parameters);
        object ExecuteSPScalar(string spName, params CDAParameter[] parameters);
        object ExecuteScalar(string commandText, CommandType commandType, params CDAParameter[] parameters);
        /// <summary>
        /// In DataAccessBase a null or DBNull result becomes default(T).
        /// </summary>
        T ExecuteScalar<T>(string sqlText, params CDAParameter[] parameters);
        T ExecuteSPScalar<T>(string spName, params CDAParameter[] parameters);
        T ExecuteScalar<T>(string commandText, CommandType commandType, params CDAParameter[] parameters);
    }

    /// <summary>
    /// 数据库访问接口（<see cref="DataAccess"/> 的公开成员）
    /// </summary>
    public interface IDataAccess : IDataAccessBase
    {
        /// <summary>
        /// The insert and update members take CDASqlStrParameter, while the paging members below
        /// take CDAParameter.
        /// </summary>
        string GetInsertSelectSqlStr(string table_name, string selectSql);
        int InsertSelect(string table_name, string selectSql, params CDASqlStrParameter[] parameters);
        string GetInsertSqlStr(string table_name, params CDASqlStrParameter[] parameters);
        int Insert(string table_name, params CDASqlStrParameter[] parameters);

        /// <summary>
        /// Each batch operation comes in DataView, DataTable and typed-array forms; the RefKey
        /// variants add a key name and, in one overload of each, a sequence name.
        /// </summary>
        int InsertForeach(DataView data, params CDASqlStrParameter[] parameters);
        int InsertForeachRefKey(string key_name, string seq_name, DataView data, params CDASqlStrParameter[] parameters);
        int InsertForeachRefKey(string key_name, DataView data, params CDASqlStrParameter[] parameters);
        int InsertForeach(DataTable table, params CDASqlStrParameter[] parameters);
        int InsertForeachRefKey(string key_name, string seq_name, DataTable table, params CDASqlStrParameter[] parameters);
        int InsertForeachRefKey(string key_name, DataTable table, params CDASqlStrParameter[] parameters);
        int InsertForeach<T>(string table_name, T[] data, params CDASqlStrParameter[] parameters);
        int InsertForeachRefKey<T>(string table_name, string key_name, string seq_name, T[] data, params CDASqlStrParameter[] parameters);
        int InsertForeachRefKey<T>(string table_name, string key_name, T[] data, params CDASqlStrParameter[] parameters);

        object GetSequenceNextval(string seq_name);
        object GetSequenceCurrval(string seq_name);
        object GetLastInsertID();

        string GetUpdateSqlStr(string table_name, params CDASqlStrParameter[] parameters);
        int Update(string table_name, params CDASqlStrParameter[] parameters);
        int UpdateForeach(DataView data, params CDASqlStrParameter[] parameters);
        int UpdateForeach(DataTable table, params CDASqlStrParameter[] parameters);
        int UpdateForeach<T>(string table_name, T[] data, params CDASqlStrParameter[] parameters);

        /// <summary>
        /// Paging members come in two families, one built from separate select, from, where and
        /// orderby fragments and one from a whole SQL string. SelectPageCore takes rows by ref,
        /// while the other members return it through out or not at all.
        /// </summary>
        DataTable SelectPageBegin(int begin, int size, out int rows, string select, string from, string where, string orderby, params CDAParameter[] parameters);
        DataTable SelectPages(int page, int size, out int rows, string select, string from, string where, string orderby, params CDAParameter[] parameters);
        DataTable SelectPages(int page, int size, string select, string from, string where, string orderby, params CDAParameter[] parameters);
        DataTable SelectPageCore(int begin, int size, ref int rows, string select, string from, string where, string orderby, params CDAParameter[] parameters);
        string GetSelectPagesCountSql(string from, string where);
        string GetSelectPagesCountSql(string select, string from, string where, string orderby);
        string GetSelectPageBeginSql(int begin, int size, string select, string from, string where, string orderby);
        string GetSelectPagesSql(int page, int size, string select, string from, string where, string orderby);

        DataTable SelectPageBegin(int begin, int size, out int rows, string sql, params CDAParameter[] parameters);
        DataTable SelectPages(int page, int size, out int rows, string sql, params CDAParameter[] parameters);
        DataTable SelectPages(int page, int size, string sql, params CDAParameter[] parameters);
        DataTable SelectPageCore(int begin, int size, ref int rows, string sql, params CDAParameter[] parameters);
        string GetSelectPagesCountSql(string sql);
        string GetSelectPageBeginSql(int begin, int size, string sql);
        string GetSelectPagesSql(int page, int size, string sql);

        /// <summary>
        /// The second overload also receives the SQL text by ref and returns a bool.
        /// </summary>
        void SetParameterName(CDAParameter p);
        bool SetParameterName(CDAParameter p, ref string sql);
    }
}
