/*
 * Maps a mention with its status, entities and author, and notifies bound views when its text
 * changes. Text keeps the undecoded input in RawText, where entity offsets apply, and stores the
 * HTML-decoded form for display.
 */
using System;
using System.Net;
using System.Windows;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace SylaTia.Models
{
    [DataContract]
    public class Mentions : INotifyPropertyChanged, IRichText
    {
        [DataMember(Name = "status")]
        public TimelineItem Status { get; set; }

        [DataMember(Name = "entities")]
        public Entities Entities { get; set; }

        public string RawText { get; private set; }

        private string m_Text;
        [DataMember(Name = "text")]
        public string Text
        {
            get { return m_Text; }
            // The change notice is raised only after both RawText and the decoded text are set, so
            // handlers see matching values. No separate notice is raised for RawText.
            set { RawText = value; m_Text = HttpUtility.HtmlDecode(value); OnPropertyChanged("Text"); }
        }

        [DataMember(Name = "created_at")]
        public DateTime CreatedAt { get; set; }

        [DataMember(Name = "source")]
        public string Source { get; set; }

        [DataMember(Name = "user")]
        public User User { get; set; }

        [DataMember(Name = "id")]
        public ulong Id { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
