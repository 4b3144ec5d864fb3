using Newtonsoft.Json;

namespace SylaTia.Utils
{
    public static class JsonSerializerHelper
    {
        /// <summary>
        /// Reads the models' DataContract names. A DateTime member takes "yyyy-MM-dd HH:mm:ss" or
        /// ISO 8601; text that only looks like a date stays text.
        /// </summary>
        public static T Deserialize<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json, new JsonSerializerSettings
            {
                DateParseHandling = DateParseHandling.None,
                DateFormatString = "yyyy-MM-dd HH:mm:ss"
            });
        }
    }
}
