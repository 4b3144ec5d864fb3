/*
 * Maps a mention notification that ties a status to the comment mentioning it. It carries read
 * state and reference fields, plus IsHeader and IsFooter flags that also map to JSON members.
 */
using System;
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract]
    public class CommentMentions
    {
        [DataMember(Name = "status")]
        public TimelineItem Status { get; set; }

        /// <summary>
        /// The JSON member "comment" is read into a Mentions object, which brings its own text,
        /// entities and author.
        /// </summary>
        [DataMember(Name = "comment")]
        public Mentions Mentions { get; set; }

        [DataMember(Name = "created_at")]
        public DateTime CreatedAt { get; set; }

        [DataMember(Name = "UnRead")]
        public ulong UnRead { get; set; }

        [DataMember(Name = "id")]
        public ulong Id { get; set; }

        [DataMember(Name = "ref_type")]
        public ulong RefType { get; set; }

        /// <summary>
        /// 是不是头部
        /// </summary>
        [DataMember(Name = "IsHeader")]
        public bool IsHeader { get; set; }
        
        /// <summary>
        /// 是不是尾部
        /// </summary>
        [DataMember(Name = "IsFooter")]
        public bool IsFooter { get; set; }
    }
}
