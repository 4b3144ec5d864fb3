/*
 * Holds an author's display name as text under "$t".
 */
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract(Name = "name")]
    public class Name
    {
        [DataMember(Name = "$t")]
        public string T { get; set; }
    }
}
