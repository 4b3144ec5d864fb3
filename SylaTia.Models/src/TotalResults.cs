/*
 * Holds a feed's total result count as unparsed text under "$t".
 */
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract(Name = "openSearch:totalResults")]
    public class TotalResults
    {
        [DataMember(Name = "$t")]
        public string T { get; set; }
    }
}
