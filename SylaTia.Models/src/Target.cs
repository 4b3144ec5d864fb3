/*
 * Describes the target side of a relationship record: its id, its screen name and two flags, one
 * for following and one for followed_by.
 */
using System.Runtime.Serialization;
using System.Windows;

namespace SylaTia.Models
{
    [DataContract(Name = "target")]
    public class Target
    {
        [DataMember(Name = "following")]
        public bool Following { get; set; }

        [DataMember(Name = "followed_by")]
        public bool FollowedBy { get; set; }

        [DataMember(Name = "id")]
        public ulong Id { get; set; }

        [DataMember(Name = "screen_name")]
        public string ScreenName { get; set; }
    }
}
