/*
 * Holds an entry's publication time, read from "$t" as a DateTime.
 */
using System;
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract(Name = "published")]
    public class Published
    {
        [DataMember(Name = "$t")]
        public DateTime T { get; set; }
    }
}
