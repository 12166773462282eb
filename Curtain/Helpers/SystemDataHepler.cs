/*
 * Checks whether a DataSet or DataTable holds any rows, treating a null container and an empty one
 * the same way, as having no data.
 */
using System.Data;

namespace Curtain.Helpers
{
    /// <summary>
    /// 数据容器帮助类
    /// </summary>
    public static class SystemDataHepler
    {
        #region ==方法==

        #region ==DataSet==

        /// <summary>
        /// 判断是否有数据包含数据
        /// </summary>
        /// <param name="data">数据容器</param>
        /// <returns>是否包含数据</returns>
        public static bool HasData(DataSet data)
        {
            // Only the first table is inspected, so a DataSet whose later tables have rows but
            // whose first table is empty reports no data.
            if (data == null || data.Tables.Count == 0 || data.Tables[0].Rows.Count == 0) return false;
            return true;
        }
        #endregion

        #region ==DataTable==

        /// <summary>
        /// 判断是否有数据包含数据
        /// </summary>
        /// <param name="data">数据容器</param>
        /// <returns>是否包含数据</returns>
        public static bool HasData(DataTable data)
        {
            if (data == null || data.Rows.Count == 0) return false;
            return true;
        }
        #endregion
        #endregion
    }
}
