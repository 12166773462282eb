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
            foreach (var item in list)
            {
                item.DbParameter = null;
            }
        }

        /// <summary>
        /// 清除 DbParameter
        /// </summary>
        /// <param name="list"></param>
        public static void ClearDbParameter(this CDAParameter[] list)
        {
            foreach (var item in list)
            {
                item.DbParameter = null;
            }
        }
    }
}
