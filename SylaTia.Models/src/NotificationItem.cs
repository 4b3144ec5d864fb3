/*
 * One action inside a notification: a numeric id, a type kept as a raw string, and the referenced
 * content in Ref.
 */
using System;
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract]
    public class NotificationItem
    {
        [DataMember(Name = "ref")]
        public Ref Ref { get; set; }

        [DataMember(Name = "type")]
        public string Type { get; set; }

        [DataMember(Name = "id")]
        public ulong Id { get; set; }
    }
}
