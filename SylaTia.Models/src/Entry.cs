/*
 * Base shape of a feed entry, with protected helpers that Album and Photo use to read typed
 * values. Each numeric helper goes through GetStringValueFromAttributes, which takes the first
 * attribute with a matching name, and falls back to 0 when that value is missing, empty or
 * unparsable. GetLink applies the same first-match lookup to the link list by rel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract(Name = "entry")]
    public class Entry
    {
        [DataMember(Name = "updated")]
        public Updated Updated { get; set; }

        [DataMember(Name = "title")]
        public Title Title { get; set; }

        [DataMember(Name = "author")]
        public Author Author { get; set; }

        [DataMember(Name = "content")]
        public AlbumContent Content { get; set; }

        [DataMember(Name = "link")]
        public List<Link> Links { get; set; }

        [DataMember(Name = "published")]
        public Published Published { get; set; }

        [DataMember(Name = "db:attribute")]
        public List<EntryAttribute> Attributes { get; set; }

        [DataMember(Name = "id")]
        public Id Id { get; set; }

        /// <summary>
        /// Returns the first matching attribute's text, or an empty string if none matches;
        /// Attributes must be non-null.
        /// </summary>
        protected string GetStringValueFromAttributes(string name)
        {
            string value = "";
            EntryAttribute att = Attributes.Where(a => a.Name == name).FirstOrDefault();
            if (att != null)
                value = att.T;

            return value;
        }

        protected int GetIntValueFromAttributes(string name)
        {
            int value = 0;
            string attValue = GetStringValueFromAttributes(name);
            // Skipping empty strings leaves value at 0. A failed parse also gives 0, so "12a"
            // reads as 0.
            if (!string.IsNullOrEmpty(attValue))
                Int32.TryParse(attValue, out value);

            return value;
        }

        protected ulong GetUlongValueFromAttributes(string name)
        {
            ulong value = 0;
            string attValue = GetStringValueFromAttributes(name);
            // Negative numbers and values beyond UInt64 range fail to parse and read as 0.
            if (!string.IsNullOrEmpty(attValue))
                UInt64.TryParse(attValue, out value);

            return value;
        }

        /// <summary>
        /// Looks links up by rel rather than by href. When several links share a rel, the first one
        /// wins; a missing rel gives an empty string.
        /// </summary>
        protected string GetLink(string name)
        {
            string value = "";
            Link link = Links.Where(l => l.Rel == name).FirstOrDefault();
            if (link != null)
                value = link.Href;

            return value;
        }
    }
}
