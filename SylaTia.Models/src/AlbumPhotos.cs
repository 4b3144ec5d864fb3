/*
 * Maps one page of an album's photo feed: the paging counters (kept as strings), the feed author
 * and the title. It also holds the entries, each deserialized as a Photo so that its
 * attribute-based getters work.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract]
    public class AlbumPhotos
    {
        [DataMember(Name = "openSearch:itemsPerPage")]
        public ItemsPerPage ItemsPerPage { get; set; }

        [DataMember(Name = "author")]
        public Author Author { get; set; }

        [DataMember(Name = "openSearch:totalResults")]
        public TotalResults TotalResults { get; set; }

        [DataMember(Name = "title")]
        public Title Title { get; set; }

        [DataMember(Name = "openSearch:startIndex")]
        public StartIndex StartIndex { get; set; }

        [DataMember(Name = "entry")]
        public List<Photo> Entry { get; set; }
    }
}
