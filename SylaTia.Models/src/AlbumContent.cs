/*
 * Holds the text of an entry's content element, read from "$t".
 */
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract(Name = "content")]
    public class AlbumContent
    {
        [DataMember(Name = "$t")]
        public string T { get; set; }
    }
}
