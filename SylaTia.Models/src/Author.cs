/*
 * Maps a feed author. Its numeric id comes from the last path segment of its uri, and its avatar
 * comes from the first link whose rel is "icon".
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract(Name = "author")]
    public class Author
    {
        [DataMember(Name = "link")]
        public List<Link> Links { get; set; }

        [DataMember(Name = "name")]
        public Name Name { get; set; }

        [DataMember(Name = "uri")]
        public Uri Uri { get; set; }

        public ulong Id
        {
            get
            {
                ulong value = 0;
                // Parses the text after the last '/'. If there is no '/', LastIndexOf gives -1 and
                // the whole string is used, so ".../people/1234" gives "1234".
                string idString = this.Uri.T.Substring(this.Uri.T.LastIndexOf("/") + 1);
                // If the parse fails, value is reset to 0, so a non-numeric segment yields Id 0.
                ulong.TryParse(idString, out value);

                return value;
            }
        }

        public string Icon
        {
            get
            {
                Link link = Links.Where(l => l.Rel == "icon").FirstOrDefault();
                if (link != null)
                    return link.Href;

                // A missing icon link is reported as an empty string rather than null.
                return "";
            }
        }
    }
}
