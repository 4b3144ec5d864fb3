using System.Runtime.Serialization;

namespace SylaTia.Models
{
    /// <summary>
    /// The API's error body: {"code": ..., "msg": ..., "request": ...}
    /// </summary>
    [DataContract]
    public class Error
    {
        [DataMember(Name = "code")]
        public int Code { get; set; }

        [DataMember(Name = "msg")]
        public string Message { get; set; }

        [DataMember(Name = "request")]
        public string Request { get; set; }
    }
}
