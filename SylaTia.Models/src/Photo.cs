/*
 * Extends Album with photo-level values read from entry attributes and links: the owning album,
 * the ids of the neighbouring photos for stepping through the album, the photo's position, and its
 * thumbnail and full image addresses.
 */
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract(Name = "entry")]
    public class Photo : Album
    {
        /// <summary>
        /// 相册的 id
        /// </summary>
        public ulong AlbumId
        {
            // Through the Entry helpers, a missing or unparsable album id reads as 0; the previous
            // and next ids below work the same way.
            get { return GetUlongValueFromAttributes("album"); }
        }

        public string AlbumTitle
        {
            get { return GetStringValueFromAttributes("album_title"); }
        }

        /// <summary>
        /// 上一个照片的 id
        /// </summary>
        public ulong PreviousPhotoId
        {
            get { return GetUlongValueFromAttributes("prev_photo"); }
        }

        /// <summary>
        /// 下一个照片的 id
        /// </summary>
        public ulong NextPhotoId
        {
            get { return GetUlongValueFromAttributes("next_photo"); }
        }

        /// <summary>
        /// 照片在相册中的顺序，从 1 开始
        /// </summary>
        public ulong Position
        {
            // Shifts the stored zero-based position by one, so "0" gives 1; a missing attribute
            // also gives 1.
            get { return GetUlongValueFromAttributes("position") + 1; }
        }

        /// <summary>
        /// 缩略图地址
        /// </summary>
        public string IconAddress
        {
            get { return GetLink("icon"); }
        }

        /// <summary>
        /// 大图地址
        /// </summary>
        public string ImageAddress
        {
            get { return GetLink("image"); }
        }
    }
}
