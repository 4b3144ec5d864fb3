/*
 * Holds an entry's last update time, read from "$t" as a DateTime.
 */
using System;
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract(Name = "updated")]
    public class Updated
    {
        [DataMember(Name = "$t")]
        public DateTime T { get; set; }
    }
}
