/*
 * Splits a rich text into plain runs and entity runs in index order and passes each run to the
 * callback for its kind. ForEachEntity gathers topics, URLs and user mentions into one list, sorts
 * them by start index, and walks RawText, sending the HTML-decoded text between entities.
 * RawTextTextualize builds a flat string from those callbacks.
 */
using SylaTia.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SylaTia.Models
{
    public static class ModelExtensions
    {
        public static void ForEachEntity(this IRichText richText, Action<string> textAction, Action<Topics> topicsAction,
            Action<Urls> urlAction, Action<UserMentions> userMentionsAction)
        {
            var rawText = richText.RawText;
            List<IEntity> allEntities = new List<IEntity>();
            if (richText.Entities != null)
            {
                AddEntityToList<Topics>(richText.Entities.Topics, allEntities);
                AddEntityToList<Urls>(richText.Entities.Urls, allEntities);
                AddEntityToList<UserMentions>(richText.Entities.UserMentions, allEntities);
            }
            int preStartIndex = 0;
            // Entity indices are taken as [start, end) offsets into RawText, and preStartIndex
            // marks where the next plain run begins.
            if (allEntities.Count != 0)
            {
                var orderedEntities = allEntities.OrderBy(s => s.Indices[0]);
                foreach (var ent in orderedEntities)
                {
                    try
                    {
                        // Text before an entity is sent only when there is a gap. For example, a
                        // topic at [5, 10) after position 0 first sends characters 0 to 4.
                        if (ent.Indices[0] != preStartIndex)
                        {
                            var normalText = rawText.Substring(preStartIndex, ent.Indices[0] - preStartIndex);
                            normalText = System.Net.HttpUtility.HtmlDecode(normalText);
                            textAction(normalText);
                            preStartIndex = ent.Indices[0];
                        }
                        
                        switch (ent.Type)
                        {
                            case EntityType.Topics:
                                var topic = (Topics)ent;
                                topicsAction(topic);
                                break;

                            case EntityType.Urls:
                                var urls = (Urls)ent;
                                urlAction(urls);
                                break;

                            case EntityType.UserMentions:
                                var userMentions = (UserMentions)ent;
                                userMentionsAction(userMentions);
                                break;
                            default:
                                break;
                        }
                    }
                    catch { }

                    // The cursor moves to the entity's end even when the cast, substring or
                    // callback threw, because the catch swallows it, so later text continues from
                    // there.
                    preStartIndex = ent.Indices[1];
                }
            }
            // Sends whatever follows the last entity. With length 20, an entity ending at 15 sends
            // characters 15 to 19, and one ending at 20 sends nothing; with no entities the whole
            // text goes through as one run.
            if (preStartIndex <= rawText.Length - 1)
            {
                var normalText = rawText.Substring(preStartIndex);
                normalText = System.Net.HttpUtility.HtmlDecode(normalText);
                textAction(normalText);
            }
        }

        public static string RawTextTextualize(this IRichText richText)
        {
            var sb = new StringBuilder();
            // Topics add their Text, URLs their Url and mentions their ScreenName, so each entity
            // span is replaced by that value.
            ForEachEntity(richText, text => { sb.Append(text); }, topic => { sb.Append(topic.Text); },
                urls => { sb.Append(urls.Url); }, userMentions => { sb.Append(userMentions.ScreenName); });

            return sb.ToString();
        }

        /// <summary>
        /// Copies typed entities into the shared list; a null list adds nothing.
        /// </summary>
        private static void AddEntityToList<T>(List<T> entities, List<IEntity> sortList) where T : IEntity
        {
            if (entities != null)
            {
                foreach (var entity in entities)
                {
                    sortList.Add(entity);
                }
            }
        }
    }
}
