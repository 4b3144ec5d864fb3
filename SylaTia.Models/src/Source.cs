/*
 * Maps a source record: its link, title, id, screen name and two follow-relation flags. It holds
 * plain data with no derived values.
 */
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract(Name = "source")]
    public class Source
    {
        [DataMember(Name = "href")]
        public string Href { get; set; }

        [DataMember(Name = "title")]
        public string Title { get; set; }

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
