/*
 * Maps a JSON "properties" object, whose keys are mostly Chinese-language labels, onto
 * English-named C# properties. Every member except Rating is a string array, so each key is
 * expected to hold a JSON array of strings, even for single values such as Year. Rating is read as
 * a float.
 */
using System;
using System.Runtime.Serialization;

namespace SylaTia.Models
{
    [DataContract(Name = "properties")]
    public class Properties
    {
        [DataMember(Name = "年份")]
        public string[] Year { get; set; }

        [DataMember(Name = "rating")]
        public float Rating { get; set; }

        [DataMember(Name = "原名")]
        public string[] OriginalName { get; set; }

        /// <summary>
        /// Several keys come in pairs, a plain key and the same key with a "_neo" suffix. Each one
        /// is kept in its own property.
        /// </summary>
        [DataMember(Name = "编剧_neo")]
        public string[] WriterNeo { get; set; }

        [DataMember(Name = "主演_neo")]
        public string[] StarringNeo { get; set; }

        [DataMember(Name = "imdb编号")]
        public string[] ImdbNumber { get; set; }

        [DataMember(Name = "剧情简介")]
        public string[] Synopsis { get; set; }

        /// <summary>
        /// The C# escape "\\/" puts a literal backslash before the slash in this member name.
        /// </summary>
        [DataMember(Name = "制片国家\\/地区")]
        public string[] MadeIn { get; set; }

        [DataMember(Name = "编剧")]
        public string[] Writer { get; set; }

        [DataMember(Name = "影名")]
        public string[] FilmName { get; set; }

        [DataMember(Name = "导演")]
        public string[] Director { get; set; }

        [DataMember(Name = "导演_neo")]
        public string[] DirectorNeo { get; set; }

        [DataMember(Name = "语言")]
        public string[] Language { get; set; }

        [DataMember(Name = "官方网站")]
        public string[] OfficialWebsite { get; set; }

        [DataMember(Name = "上映日期")]
        public string[] ReleaseDate { get; set; }

        /// <summary>
        /// The key that begins with an underscore is read like the others, as a string array.
        /// </summary>
        [DataMember(Name = "_locked")]
        public string[] Locked { get; set; }

        [DataMember(Name = "片长")]
        public string[] FilmLength { get; set; }

        [DataMember(Name = "类型")]
        public string[] Type { get; set; }

        [DataMember(Name = "简体中文名")]
        public string[] ChineseName { get; set; }

        [DataMember(Name = "主演")]
        public string[] Starring { get; set; }

        [DataMember(Name = "又名")]
        public string[] Alias { get; set; }
    }
}
