/*
 * URL entity with url and expanded_url strings and an index array. Type always returns
 * EntityType.Urls, whatever the JSON holds.
 */
using System;
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract(Name = "urls")]
    public class Urls : IEntity
    {
        [DataMember(Name = "indices")]
        public int[] Indices { get; set; }

        [DataMember(Name = "url")]
        public string Url { get; set; }

        [DataMember(Name = "expanded_url")]
        public string ExpandedUrl { get; set; }

        public EntityType Type
        {
            get { return EntityType.Urls; }
        }
    }
}
