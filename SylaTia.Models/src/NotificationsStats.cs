/*
 * Holds unread counters from a stats payload and formats them as "+n" strings for display.
 */
using System;
using System.Runtime.Serialization;
using System.Windows;

namespace SylaTia.Models
{
    [DataContract]
    public class NotificationsStats
    {
        [DataMember(Name = "unread_mentions_count")]
        public ulong UnreadMentionsCount { get; set; }

        [DataMember(Name = "unread_comments_count")]
        public ulong UnreadCommentsCount { get; set; }

        [DataMember(Name = "unread_like_count")]
        public ulong UnreadLikeCount { get; set; }

        [DataMember(Name = "unread_follow_count")]
        public string UnreadFollowCount 
        {
            get
            {
                // Null or empty gives "+0", and any other stored text is prefixed, so "3" gives
                // "+3". Serializing reads this getter, so the written value carries the prefix.
                return "+" + (String.IsNullOrEmpty(m_UnreadFollowCount) ? "0" : m_UnreadFollowCount);
            }
            set
            {
                m_UnreadFollowCount = value;
            }
        }

        private string m_UnreadFollowCount;

        public string UnreadNotificationCount 
        {
            get
            {
                // Sums the three numeric counters on every read, so 2 comments, 1 like and 4
                // mentions give "+7". It has no DataMember, so it is never serialized.
                return "+" + (UnreadCommentsCount + UnreadLikeCount + UnreadMentionsCount).ToString();
            }
        }
    }
}
