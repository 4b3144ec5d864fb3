using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract]
    public class Token
    {
        /// <summary>
        /// 生成的 AccessToken
        /// </summary>
        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }

        /// <summary>
        /// AccessToken 过期时间，如为 0 则代表无过期时间（但仍有可能因为其他原因造成 accessToken 失效）
        /// </summary>
        [DataMember(Name = "expires_in")]
        public uint ExpiresIn { get; set; }

        /// <summary>
        /// 刷新 AccessToken 的 token，如为空则代表无法刷新
        /// </summary>
        [DataMember(Name = "refresh_token")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// 对应用户在本地豆瓣的 user_id，可通过 GET /v2/user/&lt;user_id&gt; 或 GET /v2/user/&lt;user_uid&gt; 获取用户信息
        /// </summary>
        [DataMember(Name = "garmelia_user_id")]
        public ulong GarmeliaUserId { get; set; }

        public Dictionary<string, string> ToHttpHeaders()
        {
            var headers = new Dictionary<string, string>();
            headers.Add("Authorization", "Bearer " + this.AccessToken);

            return headers;
        }
    }
}
