/*
 * Represents one timeline status read from JSON, with attachments, counters, entities and a nested
 * reshared status of the same type. Text and ResharedCount notify bound views when they are set.
 * IsAttachmentsVisible and IsCommentsVisible are computed on each read and turn a list or a count
 * into a Visibility for the UI. IsHeader and IsFooter are serialized along with the data members.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using System.ComponentModel;
using Microsoft.Phone.Controls;

namespace SylaTia.Models
{
    [DataContract]
    public class TimelineItem : INotifyPropertyChanged, IRichText
    {
        private string m_Text;
        private ulong m_ResharedCount;

        [DataMember(Name = "created_at")]
        public DateTime CreatedAt { get; set; }

        [DataMember(Name = "text")]
        public string Text
        {
            get
            {
                return m_Text;
            }
            set
            {
                // RawText keeps the undecoded value for IRichText, and Text holds the HtmlDecode
                // result, so "a &amp; b" becomes "a & b".
                RawText = value;
                m_Text = System.Net.HttpUtility.HtmlDecode(value);
                OnPropertyChanged("Text");
            }
        }

        /// <summary>
        /// Assigned only by the Text setter.
        /// </summary>
        public string RawText { get; private set; }

        [DataMember(Name = "user")]
        public User User { get; set; }

        [DataMember(Name = "id")]
        public ulong Id { get; set; }

        [DataMember(Name = "source")]
        public Source Source { get; set; }

        [DataMember(Name = "reshared_count")]
        public ulong ResharedCount
        {
            get
            {
                return m_ResharedCount;
            }
            set
            {
                // Raises ResharedCount so bindings refresh when the count changes after loading.
                m_ResharedCount = value;
                OnPropertyChanged("ResharedCount");
            }
        }

        [DataMember(Name = "attachments")]
        public List<Attachments> Attachments { get; set; }

        public Visibility IsAttachmentsVisible
        {
            get
            {
                // Requires Attachments to be set: an empty list gives Collapsed, and one or more
                // items give Visible.
                return Attachments.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        [DataMember(Name = "liked")]
        public bool Liked { get; set; }

        [DataMember(Name = "like_count")]
        public ulong LikeCount { get; set; }

        [DataMember(Name = "reshare_id")]
        public ulong ReshareId { get; set; }

        /// <summary>
        /// Has the same type as this class, so a reshare carries the full original status, which
        /// can itself nest another.
        /// </summary>
        [DataMember(Name = "reshared_status")]
        public TimelineItem ResharedStatus { get; set; }

        [DataMember(Name = "category")]
        public string Category { get; set; }

        [DataMember(Name = "comments_count")]
        public ulong CommentsCount { get; set; }

        public Visibility IsCommentsVisible
        {
            get
            {
                // Zero comments collapse the comments area, and any positive count shows it.
                return CommentsCount > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        [DataMember(Name = "type")]
        public string Type { get; set; }

        [DataMember(Name = "entities")]
        public Entities Entities { get; set; }

        [DataMember(Name = "IsHeader")]
        public bool IsHeader { get; set; }

        [DataMember(Name = "IsFooter")]
        public bool IsFooter { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
