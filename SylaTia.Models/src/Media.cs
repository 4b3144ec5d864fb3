/*
 * Maps a JSON "media" object onto string properties plus a nested Sizes object. Every property is
 * auto-implemented, so the serializer assigns each value directly and setting one raises no change
 * notification.
 */
using System;
using System.Windows;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace SylaTia.Models
{
    [DataContract(Name = "media")]
    public class Media : INotifyPropertyChanged
    {
        [DataMember(Name = "src")]
        public string Src { get; set; }

        [DataMember(Name = "href")]
        public string Href { get; set; }

        [DataMember(Name = "type")]
        public string Type { get; set; }

        [DataMember(Name = "original_src")]
        public string OriginalSrc { get; set; }

        [DataMember(Name = "sizes")]
        public Sizes Sizes { get; set; }

        [DataMember(Name = "imgsrc")]
        public string ImgSrc { get; set; }

        [DataMember(Name = "title")]
        public string Title { get; set; }

        [DataMember(Name = "atrist")]
        public string Artist { get; set; }

        [DataMember(Name = "album")]
        public string Album { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name, but only when at least one handler is
        /// attached.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
