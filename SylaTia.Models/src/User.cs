/*
 * Maps a user profile and supports UI binding. Only Following and AddFollowingVisibility raise
 * PropertyChanged when set; the other members are plain properties. AddFollowingVisibility is not
 * a data member, while IsHeader and IsFooter are list-position flags that map to JSON members of
 * the same names.
 */
using System;
using System.Windows;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace SylaTia.Models
{
    [DataContract(Name = "user")]
    public class User : INotifyPropertyChanged
    {
        [DataMember(Name = "followers_count")]
        public int FollowersCount { get; set; }
        
        [DataMember(Name = "statuses_count")]
        public int StatusesCount { get; set; }

        [DataMember(Name = "city")]
        public string City { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }

        [DataMember(Name = "id")]
        public ulong Id { get; set; }

        [DataMember(Name = "following_count")]
        public int FollowingCount { get; set; }

        [DataMember(Name = "screen_name")]
        public string ScreenName { get; set; }

        private bool m_Following;

        [DataMember(Name = "following")]
        public bool Following
        {
            get { return m_Following; }
            // Raises the change notice on every assignment, even when the value does not change,
            // so bound views refresh each time Following is set.
            set { m_Following = value; OnPropertyChanged("Following"); }
        }

        [DataMember(Name = "url")]
        public string Url { get; set; }

        [DataMember(Name = "icon_avatar")]
        public string IconAvatar { get; set; }

        [DataMember(Name = "created_at")]
        public DateTime CreatedAt { get; set; }

        [DataMember(Name = "location")]
        public string Location { get; set; }

        [DataMember(Name = "uid")]
        public string Uid { get; set; }

        [DataMember(Name = "is_first_visit")]
        public bool IsFirstVisit { get; set; }

        [DataMember(Name = "blocking")]
        public bool Blocking { get; set; }

        [DataMember(Name = "blocked")]
        public bool Blocked { get; set; }

        [DataMember(Name = "small_avatar")]
        public string SmallAvatar { get; set; }

        [DataMember(Name = "verified")]
        public bool Verified { get; set; }

        [DataMember(Name = "large_avatar")]
        public string LargeAvatar { get; set; }

        /// <summary>
        /// Backing field for a System.Windows Visibility. Until it is set, it holds that enum's
        /// default value, Visible.
        /// </summary>
        private Visibility m_AddFollowingVisibility;

        public Visibility AddFollowingVisibility
        {
            get { return m_AddFollowingVisibility; }
            // Because this is not a data member, it is never filled from JSON. Code must set it,
            // and bound views then update through the change notice.
            set { m_AddFollowingVisibility = value; OnPropertyChanged("AddFollowingVisibility"); }
        }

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

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Both notifying setters share this method. The name passed must match the property's
        /// name, or bindings will not refresh.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
