/*
 * Mention entity with a screen name and an index array. Type always returns
 * EntityType.UserMentions.
 */
using System;
using System.Windows;
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract(Name = "user_mentions")]
    public class UserMentions : IEntity
    {
        [DataMember(Name = "indices")]
        public int[] Indices { get; set; }

        [DataMember(Name = "screen_name")]
        public string ScreenName { get; set; }

        [DataMember(Name = "uid")]
        public string Uid { get; set; }

        /// <summary>
        /// The string uid and this numeric id are read separately, and neither is derived from the
        /// other.
        /// </summary>
        [DataMember(Name = "id")]
        public ulong Id { get; set; }

        public EntityType Type
        {
            get { return EntityType.UserMentions; }
        }
    }
}
