/*
 * Describes one notification entry: a TimelineItem target, the list of NotificationItem actions on
 * it, an index and a maximum id. IsHeader and IsFooter carry DataMember names like the other
 * fields, so those flags are read and written with the rest of the data.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
namespace SylaTia.Models
{
    [DataContract]
    public class Notification
    {
        [DataMember(Name="index")]
        public ulong Index { get; set; }

        [DataMember(Name = "max_noti_id")]
        public ulong MaxNotiId { get; set; }

        [DataMember(Name = "target")]
        public TimelineItem Target { get; set; }

        [DataMember(Name = "notifications")]
        public List<NotificationItem> NotificationItem { get; set; }

        [DataMember(Name = "IsHeader")]
        public bool IsHeader { get; set; }

        [DataMember(Name = "IsFooter")]
        public bool IsFooter { get; set; }
    }
}
