using System.Data;
using Curtain.Helpers;

namespace Curtain.Extension.ExSystemData
{
    /// <summary>   系统数据扩展 </summary>
    public static class ExSystemData
    {
        /// <summary>   判断是否有有效数据 </summary>
        /// 
        /// <param name="data"> The data to act on. </param>
        /// 
        /// <returns>   true if data, false if not. </returns>
        public static bool HasData(this DataSet data)
        {
            // Callable on a null DataSet reference; the null check, if any, happens in
            // SystemDataHepler.HasData.
            return SystemDataHepler.HasData(data);
        }
        /// <summary>   判断是否有有效数据 </summary>
        /// 
        /// <param name="data"> The data to act on. </param>
        /// 
        /// <returns>   true if data, false if not. </returns>
        public static bool HasData(this DataTable data)
        {
            // Same null-receiver rule as the DataSet overload.
            return SystemDataHepler.HasData(data);
        }
    }
}
