/*
 * Maps one JSON record of username, pinyin, avatar and uid onto plain string properties. Uid stays
 * a string here, unlike the numeric ulong Id that Target uses.
 */
using System.Runtime.Serialization;
using System.Windows;
using Microsoft.Phone.Controls;

namespace SylaTia.Models
{
    [DataContract]
    public class InFollowing
    {
        [DataMember(Name = "username")]
        public string UserName { get; set; }

        [DataMember(Name = "pinyin")]
        public string PinYin { get; set; }

        [DataMember(Name = "avatar")]
        public string Avatar { get; set; }

        [DataMember(Name = "uid")]
        public string Uid { get; set; }
    }
}
