using Newtonsoft.Json;

namespace SylaTia.Utils
{
    public static class JsonSerializerHelper
    {
        /// <summary>
        /// Reads the models' DataContract names; dates come as "yyyy-MM-dd HH:mm:ss" or ISO 8601,
        /// both of which Json.NET's date parsing takes.
        /// </summary>
        public static T Deserialize<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings
            {
                DateParseHandling = DateParseHandling.DateTime,
                DateFormatString = "yyyy-MM-dd HH:mm:ss"
            });
        }
    }
}
