/*
 * Holds a feed page's items-per-page count as unparsed text under "$t".
 */
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract(Name = "openSearch:itemsPerPage")]
    public class ItemsPerPage
    {
        [DataMember(Name = "$t")]
        public string T { get; set; }
    }
}
