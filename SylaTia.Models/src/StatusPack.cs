/*
 * Bundles one status with the users who reshared it, the users who liked it, and its comments.
 * Each list is read from a JSON array into a plain array.
 */
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract]
    public class StatusPack
    {
        [DataMember(Name = "status")]
        public TimelineItem Status { get; set; }  

        [DataMember(Name = "reshare_users")]
        public User[] ReshareUsers { get; set; }

        [DataMember(Name = "like_users")]
        public User[] LikeUsers { get; set; }

        [DataMember(Name = "comments")]
        public Comment[] Comments { get; set; }
    }
}
