/*
 * Adds ToJson extension methods that serialize a DataTable or a JsonResult to a string with
 * Newtonsoft.Json.
 */
using System.Data;
using Newtonsoft.Json;

namespace ALVITIA.EvbeRel.WebMes
{
    public static class JsonExt
    {
        /// <summary>
        /// 将查询得到的DataTable对象扩展为语句，尽量简化编写程序流程
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static string ToJson(this DataTable dt)
        {
            // Newtonsoft writes a DataTable as an array of objects, one per row, keyed by column
            // name.
            return JsonConvert.SerializeObject(dt);
        }

        /// <summary>
        /// 将JsonResult类型扩充为ToJson方法
        /// </summary>
        /// <param name="jr"></param>
        /// <returns></returns>
        public static string ToJson(this JsonResult jr)
        {
            JsonSerializerSettings jsetting = new JsonSerializerSettings();

            // DateTime values anywhere in the result, rows included, take this pattern, with no
            // fractional seconds or time zone.
            jsetting.DateFormatString = "yyyy-MM-dd HH:mm:ss";

            return JsonConvert.SerializeObject(jr, jsetting);
        }
    }
}
