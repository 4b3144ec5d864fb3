/*
 * Holds a title text, trimmed on assignment.
 */
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract(Name = "title")]
    public class Title
    {
        private string m_T;

        [DataMember(Name = "$t")]
        public string T
        {
            get { return m_T; }
            set
            {
                // A null value is ignored and the previous text stays in place.
                if (value != null)
                    m_T = value.Trim();
            }
        }
    }
}
