/*
 * Keeps two paged, observable lists for the signed-in token: one of comment mentions and one of
 * grouped notifications. It fills them from GET requests of at most 20 entries each. Each Load
 * method turns its since and until ids into optional query parameters and merges the decoded batch
 * into its list in the HTTP completion callback, then hands the batch to the caller. A trailing
 * item with IsFooter set marks a list that may hold more older entries, and the More methods drop
 * it before asking for entries older than the last real one. Refreshing notifications first posts
 * every shown item id, then clears the list and reloads the first page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using SylaTia.Models;
using SylaTia.Utils;

namespace SylaTia.Services
{
    public class NotificationServices
    {
        /// <summary>
        /// Supplies the request headers for every call.
        /// </summary>
        private Token m_Token;

        #region CommentMentions

        /// <summary>
        /// Mentions are kept newest first, which the since and until ids rely on; the list may end
        /// with one footer item.
        /// </summary>
        public ObservableCollection<CommentMentions> MentionCollection;

        /// <summary>
        /// Page size sent as count for both lists. A batch of exactly this many entries is what
        /// adds a footer, and the mention list is cut back to this length after a refresh overlap.
        /// </summary>
        private int m_Count = 20;

        /// <summary>
        /// Id of the first, newest mention, or 0 when empty; LoadMention treats 0 as no since_id.
        /// </summary>
        public ulong MentionSinceId
        {
            get
            {
                return MentionCollection.Count > 0 ? MentionCollection.First().Id : 0;
            }
        }

        /// <summary>
        /// Id of the last mention, or ulong.MaxValue when empty, which LoadMention treats as no
        /// until_id. Read it only after the footer is removed, since the footer is a locally built
        /// item, not a fetched mention.
        /// </summary>
        private ulong MentionUntilId
        {
            get
            {
                return MentionCollection.Count > 0 ? MentionCollection[MentionCollection.Count - 1].Id : ulong.MaxValue;
            }
        }

        public NotificationServices(Token token) 
        {
            m_Token = token;
            MentionCollection = new ObservableCollection<CommentMentions>();
            NotificationCollection = new ObservableCollection<Notification>();
        }

        public void LoadMention(ulong sinceId, ulong untilId, Action<ObservableCollection<CommentMentions>> callback)
        {
            var uri = GarmeliaAPI.Mentions;
            var parameters = new Dictionary<string, object>();
            parameters.Add("count", m_Count);
            // 0 and ulong.MaxValue are sentinels for no lower and no upper bound, so a first load
            // sends only count.
            if (sinceId != 0)
                parameters.Add("since_id", sinceId);
            if (untilId != ulong.MaxValue)
                parameters.Add("until_id", untilId);

            try
            {
                var http = HttpHelper.CreateHttpRequest(uri, HttpMethod.Get, m_Token.ToHttpHeaders(), parameters);

                http.BeginRequest((sender, args) =>
                {
                    // Runs when the request completes. The batch is merged into MentionCollection
                    // before the callback runs, and the callback receives that same collection
                    // instance, which AddMentionToList may have shortened by its overlapping last
                    // item.
                    if (args.Error == null)
                    {
                        var comments = JsonSerializerHelper.Deserialize<ObservableCollection<CommentMentions>>(args.Result);
                        AddMentionToList(comments, MentionCollection);
                        if (callback != null)
                        {
                            callback(comments);
                        }
                    }
                    else if (callback != null)
                    {
                        callback(null);
                    }
                });
            }
            catch
            {
                callback(null);
            }
        }

        /// <summary>
        /// Merges a fetched batch into the list. For example, the list holds 50,49,48 and a refresh
        /// returns 53,52,51,50: the batch's last id equals the list's first, so 50 is dropped and
        /// 53,52,51 go in at positions 0 to 2. A batch without that overlap is appended at the end
        /// instead.
        /// </summary>
        private void AddMentionToList(ObservableCollection<CommentMentions> mentionAdd, ObservableCollection<CommentMentions> mentionList)
        {
            if (mentionAdd != null)
            {
                // The old footer is dropped only when there is something to add, so an empty batch
                // leaves the list as it was.
                if (mentionAdd.Count != 0 && mentionList.Count > 0 && mentionList[mentionList.Count - 1].IsFooter)
                {
                    mentionList.RemoveAt(mentionList.Count - 1);
                }

                if (mentionList.Count != 0 && mentionAdd.Count != 0 && mentionAdd[mentionAdd.Count - 1].Id == mentionList[0].Id)
                {
                    mentionAdd.RemoveAt(mentionAdd.Count - 1);
                    for (var i = 0; i < mentionAdd.Count; ++i)
                    {
                        mentionList.Insert(i, mentionAdd[i]);
                    }

                    // After prepending, only the first m_Count mentions are kept and a footer
                    // marks that older ones exist. For example, 18 shown plus 5 new gives 23;
                    // items 20 to 22 are removed, then the footer makes 21 entries.
                    if (mentionList.Count >= m_Count)
                    {
                        for (var i = mentionList.Count - 1; i >= m_Count; --i)
                        {
                            mentionList.RemoveAt(i);
                        }

                        AddMentionFooter(mentionList);
                    }
                }
                else
                {
                    mentionAdd.ForEach(mentionList.Add);

                    // A full page means the server may have more older mentions, so a footer is
                    // appended; a shorter page ends the list.
                    if (mentionAdd.Count == m_Count)
                    {
                        AddMentionFooter(mentionList);
                    }
                }
            }
        }

        /// <summary>
        /// Expects the list to end with the footer. Removing it first makes MentionUntilId return
        /// the last real mention, so the request asks for older entries, which are then appended.
        /// </summary>
        public void MoreMention(Action callback)
        {
            MentionCollection.RemoveAt(MentionCollection.Count - 1);
            LoadMention(0, MentionUntilId, mentionToAdd =>
            {
                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// Asks for entries newer than the first shown mention. The merge relies on the returned
        /// batch ending with that mention to place the new ones on top.
        /// </summary>
        public void RefreshMention(Action callback)
        {
            LoadMention(MentionSinceId, ulong.MaxValue, mentionToAdd =>
            {
                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// The footer is a placeholder with only IsFooter set, not a fetched mention.
        /// </summary>
        public void AddMentionFooter(ObservableCollection<CommentMentions> mentionList)
        {
            mentionList.Add(new CommentMentions() { IsFooter = true });
        }

        #endregion
        
        #region Notifications

        /// <summary>
        /// Groups of notifications, each holding its own NotificationItem entries; the list may end
        /// with a footer group.
        /// </summary>
        public ObservableCollection<Notification> NotificationCollection
        {
            get;
            private set;
        }

        /// <summary>
        /// Uses the first group's MaxNotiId, or 0 when empty, so LoadNotification would send no
        /// since_id.
        /// </summary>
        public ulong NotificationSinceId
        {
            get
            {
                if (NotificationCollection.Count > 0)
                {
                    return NotificationCollection.First().MaxNotiId;
                }
                return 0;
            }
        }

        /// <summary>
        /// Uses the id of the first item in the last group, or ulong.MaxValue when empty. The
        /// footer must be removed before this is read, since it is built locally rather than
        /// fetched.
        /// </summary>
        private ulong NotificationUntilId
        {
            get
            {
                return NotificationCollection.Count > 0 ? NotificationCollection[NotificationCollection.Count - 1].NotificationItem[0].Id : ulong.MaxValue;
            }
        }

        public void LoadNotification(ulong sinceId, ulong untilId, Action<ObservableCollection<Notification>> callback)
        {
            var uri = GarmeliaAPI.Notifications;
            var parameters = new Dictionary<string, object>();
            parameters.Add("count", m_Count);
            if (sinceId != 0)
                parameters.Add("since_id", sinceId);
            if (untilId != ulong.MaxValue)
                parameters.Add("until_id", untilId);
            try
            {
                var http = HttpHelper.CreateHttpRequest(uri, HttpMethod.Get, m_Token.ToHttpHeaders(), parameters);

                // Merges into NotificationCollection before the callback gets the batch; on an
                // HTTP error nothing is merged and the callback gets null.
                http.BeginRequest((sender, args) =>
                {
                    if (args.Error == null)
                    {
                        var notification = JsonSerializerHelper.Deserialize<ObservableCollection<Notification>>(args.Result);
                        AddNotificationToList(notification, NotificationCollection);
                        if (callback != null)
                        {
                            callback(notification);
                        }
                    }
                    else if (callback != null)
                    {
                        callback(null);
                    }
                });
            }
            catch
            { 
                callback(null);
            }
        }

        /// <summary>
        /// Appends groups unchanged and never removes a footer itself, so callers drop it first.
        /// The footer test counts items, not groups: groups of 8, 7 and 5 items sum to 20, equal to
        /// m_Count, so a footer is added even though only 3 groups arrived.
        /// </summary>
        private void AddNotificationToList(ObservableCollection<Notification> notificationAdd, ObservableCollection<Notification> notificationList)
        {
            if (notificationAdd != null)
            {
                notificationAdd.ForEach(notificationList.Add);

                var count = notificationAdd.Sum(notification => notification.NotificationItem.Count);
                if (count == m_Count)
                {
                    AddNotificationFooter(notificationList);
                }
            }
        }

        /// <summary>
        /// Removes a trailing footer from the passed collection itself, then posts the ids of every
        /// item in every group as one ids array to the notifications endpoint. Last() needs a
        /// non-empty collection, which RefreshNotification checks first. The callback runs when the
        /// post completes, whether or not it failed.
        /// </summary>
        public void DeleteNotification(ObservableCollection<Notification> notifications, Action callback)
        {
            var items = new ObservableCollection<NotificationItem>();
            if (notifications.Last().IsFooter)
            {
                notifications.RemoveAt(notifications.Count - 1);
            }
            for(var i = 0; i < notifications.Count; ++i)
            {
                var item = notifications[i];
                foreach (var nitem in item.NotificationItem)
                {
                    items.Add(nitem);
                }
            }

            var ids = new ulong[items.Count];
            for (var i = 0; i < items.Count; ++i)
            {
                ids[i] = items[i].Id;
            }

            var dict = new Dictionary<string, object>();
            dict.Add("ids", ids);

            var http = HttpHelper.CreateHttpRequest(GarmeliaAPI.Notifications, HttpMethod.Post, m_Token.ToHttpHeaders(), dict);
            http.BeginRequest((sender, args) =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                });
        }

        /// <summary>
        /// Removes the footer first so NotificationUntilId reads a real group, then appends the
        /// older page.
        /// </summary>
        public void MoreNotification(Action callback)
        {
            NotificationCollection.RemoveAt(NotificationCollection.Count - 1);
            LoadNotification(0, NotificationUntilId, notificationToAdd =>
            {
                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// With an empty list it just loads the first page. Otherwise it posts the ids of all shown
        /// items, and only after that post completes does it clear the list and load the first page
        /// with neither bound. NotificationSinceId plays no part here.
        /// </summary>
        public void RefreshNotification(Action callback)
        {
            if (NotificationCollection.Count == 0)
            {
                LoadNotification(0, ulong.MaxValue, notificationToAdd =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                });
                return;
            }

            DeleteNotification(NotificationCollection, () =>
                {
                    NotificationCollection.Clear();
                    LoadNotification(0, ulong.MaxValue, notificationToAdd =>
                    {
                        if (callback != null)
                        {
                            callback();
                        }
                    });
                });
        }

        /// <summary>
        /// The footer group carries only IsFooter, with no fetched items.
        /// </summary>
        public void AddNotificationFooter(ObservableCollection<Notification> notificationList)
        {
            notificationList.Add(new Notification() { IsFooter = true});
        }

        #endregion
    }
}
