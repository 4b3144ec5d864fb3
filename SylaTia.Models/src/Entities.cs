/*
 * Groups the entity lists parsed from an "entities" JSON object, one list per kind. Each entity
 * class returns its kind through IEntity.Type as a fixed value rather than reading it from the
 * JSON. IRichText lets Ref and TimelineItem expose their undecoded text next to those entities.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract(Name = "entities")]
    public class Entities
    {
        [DataMember(Name = "user_mentions")]
        public List<UserMentions> UserMentions { get; set; }

        [DataMember(Name = "topics")]
        public List<Topics> Topics { get; set; }
        
        [DataMember(Name = "urls")]
        public List<Urls> Urls { get; set; }
    }

    public enum EntityType
    {
        Topics,
        Urls,
        UserMentions
    }

    public interface IEntity
    {
        int[] Indices { get; set; }
        EntityType Type { get; }
    }

    public interface IRichText
    {
        Entities Entities { get; set; }
        string RawText { get; }
    }
}
