/*
 * Holds one named entry attribute: "@name" is the key that Entry's helpers match on, and "$t" is
 * its value text.
 */
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract(Name = "db:attribute")]
    public class EntryAttribute
    {
        [DataMember(Name = "$t")]
        public string T { get; set; }

        [DataMember(Name = "@name")]
        public string Name { get; set; }
    }
}
