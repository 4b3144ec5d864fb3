/*
 * Reads an album's derived values from the named attributes and links inherited from Entry, and
 * recomputes each one on every read.
 */
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract]
    public class Album : Entry
    {
        /// <summary>
        /// 被回应数，魔法方法，这个不是原来的字段
        /// </summary>
        public string RecsCountString
        {
            get
            {
                var recsCount = GetIntValueFromAttributes("recs_count");
                // A missing or unparsable recs_count also reads as 0, so that case shows the same
                // placeholder text as a real zero.
                return recsCount == 0 ? "还没有" : recsCount.ToString();
            }
        }

        /// <summary>
        /// 图片个数
        /// </summary>
        public int Size
        {
            get { return GetIntValueFromAttributes("size"); }
        }

        public string Alternate
        {
            get { return GetLink("alternate"); }
        }
    }
}
