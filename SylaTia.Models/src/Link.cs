/*
 * Maps one feed link; Rel is the key that Entry.GetLink and Author.Icon search by.
 */
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract(Name = "link")]
    public class Link
    {
        [DataMember(Name = "@rel")]
        public string Rel { get; set; }

        [DataMember(Name = "@href")]
        public string Href { get; set; }
    }
}
