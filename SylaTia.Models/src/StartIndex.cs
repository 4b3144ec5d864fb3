/*
 * Holds a feed page's starting index as text under "$t".
 */
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract(Name = "openSearch:startIndex")]
    public class StartIndex
    {
        [DataMember(Name = "$t")]
        public string T { get; set; }
    }
}
