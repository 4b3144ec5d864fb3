/*
 * Topic entity with its text and index array. Type is fixed to EntityType.Topics whatever the JSON
 * holds.
 */
using System;
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract(Name = "topics")]
    public class Topics : IEntity
    {
        [DataMember(Name = "indices")]
        public int[] Indices { get; set; }

        [DataMember(Name = "text")]
        public string Text { get; set; }

        public EntityType Type
        {
            get { return EntityType.Topics; }
        }
    }
}
