/*
 * Reads the first worksheet of an Excel file into a DataTable through OLE DB, and inserts a
 * DataTable's rows into a database table inside one transaction. ExcelToDataTable picks the ACE
 * provider for .xlsx and JET for .xls, and treats the first row as headers. DataTableToDataBase
 * reads the target table's column list from Oracle's ALL_TAB_COLUMNS and keeps only names that
 * also exist in the DataTable. It inserts every row with parameters, and on any error rolls
 * everything back and returns a message naming the spreadsheet row. An empty return string means
 * every row was inserted.
 */
using Curtain.DataAccess;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Data.OleDb;
using System.Data;
using System.IO;

namespace ALVITIA.EvbeRel.WebMes
{
    public sealed class Import
    {
        /// <summary>
        /// Excel表格转换为Datatable
        /// </summary>
        /// <param name="excelFile">excel文件路径</param>
        /// <param name="sqlWhere">语句  例：" id <10 "</param>
        /// <returns></returns>
        public static DataTable ExcelToDataTable(string excelFile, string sqlWhere = "")
        {
            string strConn = "";

            // ToLower makes the extension check case-insensitive. For any other extension strConn
            // stays empty, and Open below throws.
            if (Path.GetExtension(excelFile).ToLower() == ".xlsx")
            {
                strConn = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + excelFile + ";Extended Properties='Excel 12.0;HDR=YES;IMEX=1';";//此连接可以操作.xls与.xlsx文件 
            }
            if (Path.GetExtension(excelFile).ToLower() == ".xls")
            {
                strConn = "Provider=Microsoft.JET.OLEDB.4.0;Data Source=" + excelFile + ";Extended Properties='Excel 8.0;HDR=YES;IMEX=1';";//此连接只能操作Excel2007之前(.xls)文件 
            }


            //HDR=yes 这代表第一行是标题，不做为数据使用，如果用HDR=NO,则表示第一行不是标题，做为数据来使用。系统默认的是YES 

            //创建OleDbConnection连接对象：连接字符串 
            using (OleDbConnection conn = new OleDbConnection(strConn))
            {
                //使用“Open”方法连接到数据库 
                conn.Open();

                //OleDbConnection.GetOleDbSchemaTable 方法（Guid，Object[]） GetOleDbSchemaTable：检索数据库架构信息 
                DataTable sheetsName = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "Table" });
                //创建对象表：sheetsName表类型的虚拟表 
                string sheetName = sheetsName.Rows[0][2].ToString(); //得到对象表的名称 
                // The sheet name comes from column 2 (TABLE_NAME) of the first schema row, so only
                // that one sheet is read. A workbook whose schema query returns no rows throws at
                // Rows[0].
                string strExcel = string.Format("SELECT * FROM [{0}]", sheetName);

                // sqlWhere is appended verbatim, and its column names refer to the header row
                // because of HDR=YES.
                if (sqlWhere != "")
                {
                    strExcel += " WHERE " + sqlWhere;
                }

                // This adapter is built from the connection string, not from conn, so Fill uses
                // its own connection. The opened conn serves only the schema lookup.
                OleDbDataAdapter myCommand = new OleDbDataAdapter(strExcel, strConn);
                DataTable table = new DataTable();
                myCommand.Fill(table);
                return table;
            }
        }

        /// <summary>
        /// 插入数据库
        /// </summary>
        /// <param name="dataTable"></param>
        /// <param name="tableName"></param>
        /// <param name="sqlWhere"></param>
        /// <param name="conn"></param>
        /// <returns></returns>
        public static string DataTableToDataBase(DataTable dataTable, string tableName, string sqlWhere = "", DataAccess conn = null)
        {
            //保存读取出错的行数
            string restMsg = "";

            //查询数据表结构
            //Oracle版
            string strSQL = "SELECT COL.COLUMN_NAME NAME FROM ALL_TAB_COLUMNS COL WHERE COL.TABLE_NAME = @TABLE_NAME@ ORDER BY COL.COLUMN_ID";

            // Ordered by COLUMN_ID, this list drives the column list, the placeholder list and the
            // order of parameter values alike. DataColumnCollection.Contains ignores case, so
            // Excel headers need not match the dictionary case. conn must be supplied: with the
            // default null the schema query throws NullReferenceException.
            ArrayList columnNames = new ArrayList();

            //查询数据表结构
            DataTable existColumns = conn.ExecuteDatatable(strSQL, new CDAParameter[] { new CDAParameter("TABLE_NAME", tableName) });
            for (int iExist = 0; iExist < existColumns.Rows.Count; iExist++)
            {
                if (dataTable.Columns.Contains(existColumns.Rows[iExist]["Name"].ToString()))
                {
                    columnNames.Add(existColumns.Rows[iExist]["Name"].ToString());
                }
            }

            //开启事务 
            conn.BeginTransaction();

            // The loop sets rowIndex to j + 2 so it matches the spreadsheet row: one for the
            // zero-based index and one for the header row. The first data row (j = 0) is reported
            // as row 2.
            int rowIndex = 0;

            try
            {
                List<CDAParameter> sqlPara = new List<CDAParameter>();
                string column = "";
                string columnParameter = "";
                for (int i = 0; i < columnNames.Count; i++)
                {
                    if (i > 0)
                    {
                        column += ",";
                        columnParameter += ",";
                    }

                    column += columnNames[i].ToString();
                    columnParameter += "@" + columnNames[i].ToString()+ "@";

                    // One parameter per column is created once and reused for every row; only its
                    // Value is overwritten per row.
                    sqlPara.Add(new CDAParameter(columnNames[i].ToString(), DBNull.Value));
                }

                // The table name is quoted, while column names are written as returned by the
                // dictionary. Each @NAME@ placeholder pairs with the parameter of the same name.
                string strSql = "insert into " + QuoteIdentifier(tableName) + "(" + column + ") values (" + columnParameter + ")";

                for (int j = 0; j < dataTable.Rows.Count; j++)
                {
                    //行号
                    rowIndex = j + 2;

                    for (int i2 = 0; i2 < columnNames.Count; i2++)
                    {
                        // Every cell is sent as a string; a DBNull cell becomes an empty string,
                        // and conversion to the column type is left to the database.
                        sqlPara[i2].Value = dataTable.Rows[j][columnNames[i2].ToString()].ToString();
                    }

                    conn.ExecuteNonQuery(strSql,sqlPara.ToArray());
                }
                //提交事物 
                conn.Commit();
            }
            catch
            {
                //回滚事物
                conn.Rollback();
                // The rollback discards every row inserted so far, not just the failing one. The
                // message reports only the row where the failure happened.
                restMsg = "行号：" + rowIndex + " 数据错误，请检查Excel数据文件！";
            }

            return restMsg;
        }

        /// <summary>
        /// 以双引号包裹表名，按数据字典中的名称精确引用
        /// </summary>
        /// <param name="name">表名</param>
        /// <returns>带引号的表名</returns>
        private static string QuoteIdentifier(string name)
        {
            // Inner double quotes are doubled. ORDERS becomes "ORDERS", so Oracle matches the name
            // exactly as stored, case included.
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }
}
