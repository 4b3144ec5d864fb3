/*
 * Maps a comment and keeps its text twice: once as received and once HTML-decoded for display.
 */
using System;
using System.Net;
using System.Windows;
using System.Runtime.Serialization;

using SylaTia.Models;

namespace SylaTia.Models
{
    [DataContract]
    public class Comment : IRichText
    {
        [DataMember(Name = "unread_notification_id")]
        public ulong UnreadNotificationId { get; set; }

        [DataMember(Name = "id")]
        public ulong Id { get; set; }
        
        [DataMember(Name = "entities")]
        public Entities Entities { get; set; }

        [DataMember(Name = "user")]
        public User User { get; set; }

        [DataMember(Name = "created_at")]
        public DateTime CreatedAt { get; set; }

        private string m_Text;
        [DataMember(Name = "text")]
        public string Text
        {
            get { return m_Text; }
            // RawText keeps the undecoded string because ModelExtensions.ForEachEntity takes
            // entity indices as offsets into it. Text holds the decoded form.
            set { RawText = value; m_Text = HttpUtility.HtmlDecode(value); }
        }

        public string RawText { get; private set; }

        [DataMember(Name = "source")]
        public string Source { get; set; }
    }
}
