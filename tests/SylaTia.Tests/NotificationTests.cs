using System.Linq;
using System.Windows;
using SylaTia.Models;
using SylaTia.Services;
using SylaTia.ViewModels;
using Xunit;

namespace SylaTia.Tests
{
    public class NotificationTests : ServerTest
    {
        /// <summary>
        /// Builds a MentionViewModel and returns only after its first load has finished, so callers
        /// can read Mentions at once.
        /// </summary>
        private static MentionViewModel Mentions()
        {
            var mentions = new MentionViewModel();
            mentions.InitializeData();
            Eventually(() => !mentions.IsBusy);
            return mentions;
        }

        /// <summary>
        /// Does the same as Mentions for NotificationViewModel.
        /// </summary>
        private static NotificationViewModel Notifications()
        {
            var notifications = new NotificationViewModel();
            notifications.InitializeData();
            Eventually(() => !notifications.IsBusy);
            return notifications;
        }

        [Fact]
        public void MentionsByStatusAndCommentListNewestFirstAndRefresh()
        {
            var zhou = TokenOf("zhou", "zhou123");
            Post(zhou, "hi @lin");
            // chen's comment is newer than zhou's status, so it comes first at index 0. A comment
            // mention carries its text in Mentions, and a status mention carries it in Status.
            Comment(TokenOf("chen", "chen123"), Newest(zhou).Id, "@lin look");
            SignIn("lin", "lin123");

            var mentions = Mentions();
            // Collapsed is expected because there are mentions; NoMentionsShowsTheEmptyText checks
            // the Visible case.
            Assert.Equal(Visibility.Collapsed, mentions.ContentVisibility);
            Assert.Equal("@lin look", mentions.Mentions[0].Mentions.Text);
            Assert.Equal("hi @lin", mentions.Mentions[1].Status.Text);

            // After Refresh the new status goes on top and the two older mentions stay, giving
            // three.
            Post(zhou, "again @lin");
            mentions.Refresh();
            Eventually(() => !mentions.IsBusy);
            Assert.Equal(3, mentions.Mentions.Count);
            Assert.Equal("again @lin", mentions.Mentions[0].Status.Text);
        }

        [Fact]
        public void NoMentionsShowsTheEmptyText()
        {
            SignIn("mike", "mike123");

            // Nobody mentions mike, so the empty-list text is shown.
            Assert.Equal(Visibility.Visible, Mentions().ContentVisibility);
        }

        /// <summary>
        /// 21 statuses of zhou mention lin, who signs in and opens the mentions: a page and a footer.
        /// </summary>
        private static MentionViewModel MentionsOfAFullPage(Token zhou)
        {
            // 21 statuses are one more than the first page holds, so the load gives 20 mentions
            // plus a footer at index 20: 21 entries.
            for (int i = 1; i <= 21; i++)
            {
                Post(zhou, "@lin " + i);
            }
            SignIn("lin", "lin123");
            return Mentions();
        }

        [Fact]
        public void MentionsPageWithAFooterAndARefreshKeepsOnePage()
        {
            var zhou = TokenOf("zhou", "zhou123");
            var mentions = MentionsOfAFullPage(zhou);
            Assert.Equal(21, mentions.Mentions.Count);
            Assert.True(mentions.Mentions[20].IsFooter);

            // After this refresh "@lin 22" is first, but the list is still 20 mentions and a
            // footer, so the refresh keeps one page. "@lin 1" and "@lin 2" are left for More.
            Post(zhou, "@lin 22");
            mentions.Refresh();
            Eventually(() => !mentions.IsBusy);
            Assert.Equal("@lin 22", mentions.Mentions[0].Status.Text);
            Assert.Equal(21, mentions.Mentions.Count);
            Assert.True(mentions.Mentions[20].IsFooter);

            // More loads past the footer. The non-footer texts must then run from 22 down to 1,
            // with none missing or repeated.
            mentions.More();
            Eventually(() => !mentions.IsBusy);
            Assert.Equal(Enumerable.Range(1, 22).Reverse().Select(i => "@lin " + i), mentions.Mentions.Where(m => !m.IsFooter).Select(m => m.Status.Text));
        }

        [Fact]
        public void ARefreshThatBringsNothingKeepsTheMentionFooter()
        {
            var zhou = TokenOf("zhou", "zhou123");
            var mentions = MentionsOfAFullPage(zhou);
            // zhou deletes the newest mention, so the refresh finds nothing newer. The list must
            // still hold 21 entries with the footer last.
            Run(done => As(zhou).DeleteItemById(mentions.Mentions[0].Status.Id, done));

            mentions.Refresh();
            Eventually(() => !mentions.IsBusy);

            Assert.Equal(21, mentions.Mentions.Count);
            Assert.True(mentions.Mentions[20].IsFooter);
        }

        [Fact]
        public void AFailedRefreshEndsTheBusyState()
        {
            var lin = TokenOf("lin", "lin123");
            Post(lin, "my status");
            Comment(TokenOf("zhou", "zhou123"), Newest(lin).Id, "@lin hi");
            SignIn("lin", "lin123");
            var mentions = Mentions();
            var notifications = Notifications();
            // With the server stopped, both refreshes fail. They must still clear IsBusy, and the
            // one mention already loaded must stay.
            StopServer();

            mentions.Refresh();
            notifications.Refresh();

            Eventually(() => !mentions.IsBusy && !notifications.IsBusy);
            Assert.Single(mentions.Mentions);
        }

        [Fact]
        public void NotificationsGroupUnderTheStatusAndAreDeletedWhenShown()
        {
            var lin = TokenOf("lin", "lin123");
            var zhou = TokenOf("zhou", "zhou123");
            Post(lin, "my status");
            var id = Newest(lin).Id;
            Comment(zhou, id, "first!");
            // chen's like follows zhou's comment on the same status. Both are grouped under that
            // one target, in the order comment then like, and the comment item's Ref holds the
            // comment text.
            Run(done => As(TokenOf("chen", "chen123")).LikeById(id, true, done));
            SignIn("lin", "lin123");

            var notifications = Notifications();
            var group = notifications.Notifications.Single();
            Assert.Equal(id, group.Target.Id);
            Assert.Equal(new[] { "comment", "like" }, group.NotificationItem.Select(n => n.Type));
            Assert.Equal("first!", group.NotificationItem[0].Ref.Text);

            Comment(zhou, id, "second");
            // After the refresh only the new comment is listed, because the comment and like
            // already shown no longer come back.
            notifications.Refresh();
            Eventually(() => !notifications.IsBusy);
            Assert.Equal("second", notifications.Notifications.Single().NotificationItem.Single().Ref.Text);

            notifications.DeleteData();
            // DeleteData is checked by building fresh view models until one loads an empty list.
            Eventually(() => Notifications().Notifications.Count == 0);
        }

        [Fact]
        public void TheNotificationFooterComesWithAFullPage()
        {
            var lin = TokenOf("lin", "lin123");
            var zhou = TokenOf("zhou", "zhou123");
            Post(lin, "one");
            var first = Newest(lin).Id;
            Post(lin, "two");
            var second = Newest(lin).Id;
            // One oldest comment plus ten on each status gives 21 notifications. The first page
            // groups 20 of them under the two statuses, and a footer follows as the third entry.
            Comment(zhou, first, "oldest, left for more");
            for (int i = 0; i < 10; i++)
            {
                Comment(zhou, first, "a" + i);
                Comment(zhou, second, "b" + i);
            }
            SignIn("lin", "lin123");

            var notifications = Notifications();
            Assert.Equal(3, notifications.Notifications.Count);
            Assert.True(notifications.Notifications[2].IsFooter);
            Assert.Equal(20, notifications.Notifications.Take(2).Sum(n => n.NotificationItem.Count));
        }

        [Fact]
        public void UnreadCountsArePolledAtTheChosenInterval()
        {
            var lin = TokenOf("lin", "lin123");
            Post(lin, "poll me");
            var id = Newest(lin).Id;
            SignIn("lin", "lin123");
            var timeline = TimelineViewModel.Instance;
            var zhou = TokenOf("zhou", "zhou123");
            Comment(zhou, id, "hey");
            Run(done => As(zhou).LikeById(id, true, done));
            Post(zhou, "@lin see");

            // Setting the interval through the settings view model also writes
            // ApplicationConfiguration. The poll then fills the timeline's unread counts, which
            // get up to 45 seconds to arrive.
            new SettingViewModel().NotificationInterval = 0;

            Assert.Equal(0, ApplicationConfiguration.Instance.NotificationInterval);
            Eventually(() => timeline.NewNotif.UnreadCommentsCount == 1, 45000);
            Assert.Equal(1UL, timeline.NewNotif.UnreadLikeCount);
            Assert.Equal(1UL, timeline.NewNotif.UnreadMentionsCount);
            // UnreadNotificationCount is text: one comment, one like and one mention give "+3".
            Assert.Equal("+3", timeline.NewNotif.UnreadNotificationCount);
        }
    }
}
