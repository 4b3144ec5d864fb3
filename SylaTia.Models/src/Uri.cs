/*
 * Holds a uri string under "$t"; Author.Id parses its last path segment.
 */
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract(Name = "uri")]
    public class Uri
    {
        [DataMember(Name = "$t")]
        public string T { get; set; }
    }
}
