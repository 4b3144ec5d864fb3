/*
 * Maps [width, height] pairs for the small, raw and median sizes, and can scale the median size
 * down to a maximum width, which defaults to 428.
 */
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract(Name = "sizes")]
    public class Sizes
    {
        [DataMember(Name = "small")]
        public int[] Small { get; set; }

        [DataMember(Name = "raw")]
        public int[] Raw { get; set; }

        private int[] m_Median;

        [DataMember(Name = "median")]
        public int[] Median
        {
            get { return m_Median; }
            set { m_Median = value; }
        }

        public int[] MedianFitWidth
        {
            get { return GetMedianFitWidth(428); }
        }

        public int[] GetMedianFitWidth(int widthMax)
        {
            int width = Median[0];
            int height = Median[1];
            // Scales proportionally only when the image is too wide, so 856x600 with a maximum of
            // 428 becomes 428x300. Integer division drops fractions, and narrower sizes are
            // returned unchanged.
            if (width > widthMax)
            {
                height = widthMax * height / width;
                width = widthMax;
            }

            return new int[] { width, height };
        }
    }
}
