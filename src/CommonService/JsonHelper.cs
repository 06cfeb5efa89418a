using System;
using Newtonsoft.Json;

namespace CommonService.Utils.Common
{
    public static class JsonHelper
    {
        public static string ToJson(object obj)
        {
            return ToJson(obj, 0);
        }

        /// <param name="formatting">Newtonsoft formatting: 0 none, 1 indented.</param>
        public static string ToJson(object obj, int formatting)
        {
            return JsonConvert.SerializeObject(obj, (Formatting)formatting);
        }

        public static T FromJson<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// A DataRow value as text; DBNull and null give "".
        /// </summary>
        public static string GetString(this object value)
        {
            return value == null || value == DBNull.Value ? "" : value.ToString();
        }
    }
}
