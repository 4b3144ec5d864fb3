/*
 * Checks how a status's text is split around its entities, with no server involved. ForEachEntity
 * makes one callback per piece: plain text HTML-decoded, and topics, links and mentions passed as
 * entities. RawTextTextualize joins the same pieces, showing mentions by screen name.
 */
using System.Collections.Generic;
using SylaTia.Models;
using Xunit;

namespace SylaTia.Tests
{
    public class RichTextTests
    {
        private static TimelineItem Item(string rawText, Entities entities)
        {
            return new TimelineItem { Text = rawText, Entities = entities };
        }

        /// <summary>
        /// Records each callback as a tagged string, so the kind and order of the pieces can be
        /// compared in one list.
        /// </summary>
        private static List<string> Pieces(IRichText richText)
        {
            var pieces = new List<string>();
            richText.ForEachEntity(text => pieces.Add("text:" + text), topic => pieces.Add("topic:" + topic.Text),
                url => pieces.Add("url:" + url.Url), mention => pieces.Add("user:" + mention.ScreenName));
            return pieces;
        }

        [Fact]
        public void PlainTextIsOnePieceWithEntitiesDecoded()
        {
            // With no entities the whole text is one decoded piece: "&amp;" becomes "&" and "&lt;"
            // becomes "<".
            var item = Item("fish &amp; chips &lt;3", null);

            Assert.Equal(new[] { "text:fish & chips <3" }, Pieces(item));
            Assert.Equal("fish & chips <3", item.RawTextTextualize());
        }

        [Fact]
        public void EntitiesComeInIndexOrderBetweenDecodedText()
        {
            // indices count in the escaped text: "a&amp;b " is 8 characters
            const string raw = "a&amp;b #tea# see http://x.cn/1 to @bob ok &gt;";
            // Each pair is start and end in the raw text: 8 to 13 is "#tea#", 18 to 31 the link,
            // 35 to 39 "@bob". They are listed as mention, topic, url, yet the pieces come out in
            // index order.
            var entities = new Entities
            {
                UserMentions = new List<UserMentions> { new UserMentions { Indices = new[] { 35, 39 }, ScreenName = "Bob", Uid = "bob" } },
                Topics = new List<Topics> { new Topics { Indices = new[] { 8, 13 }, Text = "#tea#" } },
                Urls = new List<Urls> { new Urls { Indices = new[] { 18, 31 }, Url = "http://x.cn/1" } }
            };
            var item = Item(raw, entities);

            Assert.Equal(new[] { "text:a&b ", "topic:#tea#", "text: see ", "url:http://x.cn/1", "text: to ", "user:Bob", "text: ok >" },
                Pieces(item));
            // The mention is shown by its ScreenName "Bob", not by the "@bob" in the raw text.
            Assert.Equal("a&b #tea# see http://x.cn/1 to Bob ok >", item.RawTextTextualize());
        }

        [Fact]
        public void EntityAtTheEndLeavesNoTrailingText()
        {
            // The mention ends at 7, the full text length, so no empty text piece follows it.
            var item = Item("hi @bob", new Entities { UserMentions = new List<UserMentions> { new UserMentions { Indices = new[] { 3, 7 }, ScreenName = "Bob" } } });

            Assert.Equal(new[] { "text:hi ", "user:Bob" }, Pieces(item));
        }
    }
}
