/*
 * Deserializes a JSON object with "source" and "target" members into a Source instance and a
 * Target instance.
 */
using System.Runtime.Serialization;
using System.Windows;

namespace SylaTia.Models
{
    [DataContract]
    public class FriendshipsShow
    {
        [DataMember(Name = "source")]
        public Source Source { get; set; }

        [DataMember(Name = "target")]
        public Target Target { get; set; }
    }
}
