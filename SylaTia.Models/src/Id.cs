/*
 * Wraps an entry id string and derives a number from the part after its last '/'.
 */
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract(Name = "id")]
    public class Id
    {
        [DataMember(Name = "$t")]
        public string T { get; set; }

        public ulong TUlong
        {
            get
            {
                ulong value = 0;
                // Gives 0 when that trailing part is not a valid unsigned number.
                ulong.TryParse(T.Substring(T.LastIndexOf("/") + 1), out value);

                return value;
            }
        }
    }
}
