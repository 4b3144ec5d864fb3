/*
 * Maps an attachment. The description and title are trimmed as they are set, and a display height
 * is derived from the attachment's media sizes.
 */
using System.Linq;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace SylaTia.Models
{
    [DataContract(Name = "attachments")]
    public class Attachments
    {
        private string m_Description;

        /// <summary>
        /// 新浪微博附件的描述
        /// </summary>
        [DataMember(Name = "description")]
        public string Description
        {
            get { return m_Description; }
            // Expects a non-null value, because Trim is called on it directly; the Title setter
            // works the same way.
            set { m_Description = value.Trim(); }
        }

        private string m_Title;

        [DataMember(Name = "title")]
        public string Title
        {
            get { return m_Title; }
            set { m_Title = value.Trim(); }
        }

        /// <summary>
        /// 图片描述信息集合
        /// </summary>
        [DataMember(Name = "media")]
        public List<Media> Medias { get; set; }

        /// <summary>
        /// 图片集合中最大高度再减去 23
        /// </summary>
        public int MediaMedianMaxHeight
        {
            get
            {
                // Takes index 1 of each media's median size, which Sizes.GetMedianFitWidth also
                // reads as the height. Every media therefore needs Sizes with a median array of at
                // least two entries.
                var mediaMedianHeightList = Medias.Select(m => m.Sizes.Median[1]);
                // Max needs at least one media item. For example, heights 300 and 450 give 450 -
                // 23 = 427.
                return mediaMedianHeightList.Max() - 23;
            }
        }

        /// <summary>
        /// biuuu 扩展地址
        /// </summary>
        [DataMember(Name = "expaned_href")]
        public string ExpandedHref { get; set; }
        
        [DataMember(Name = "caption")]
        public string Caption { get; set; }

        /// <summary>
        /// 新浪微博展开地址
        /// </summary>
        [DataMember(Name = "href")]
        public string Href { get; set; }

        [DataMember(Name = "type")]
        public string Type { get; set; }

        [DataMember(Name = "properties")]
        public Properties Properties { get; set; }
    }
}
