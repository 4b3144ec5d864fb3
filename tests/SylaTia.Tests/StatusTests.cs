/*
 * Drives the status detail view model against a running server. Other accounts create a status and
 * interact with it, then the test user signs in and checks the detail's comment, like and reshare
 * lists, the like and reshare toggles, and deletion. The Detail helper builds a view model,
 * refreshes it and waits until IsBusy clears before it returns, so each assertion runs on a
 * finished load.
 */
using System.IO;
using System.Linq;
using System.Windows;
using SylaTia.Models;
using SylaTia.ViewModels;
using Xunit;

namespace SylaTia.Tests
{
    public class StatusTests : ServerTest
    {
        private static TimelineDetailViewModel Detail(ulong id)
        {
            var detail = new TimelineDetailViewModel("", id);
            detail.Refresh();
            Eventually(() => !detail.IsBusy);
            return detail;
        }

        [Fact]
        public void TheDetailShowsCommentsLikersAndResharers()
        {
            var zhou = TokenOf("zhou", "zhou123");
            var chen = TokenOf("chen", "chen123");
            Post(zhou, "look at this");
            var status = Newest(zhou);
            Comment(chen, status.Id, "nice");
            Run(done => As(chen).LikeById(status.Id, true, done));
            TimelineItem reshare = null;
            Run(done => As(chen).ReshareById(status.Id, r => { reshare = r; done(); }));
            // Sign in as a third account, so the status is not the viewer's own and the viewer has
            // not liked or reshared it.
            SignIn("lin", "lin123");

            var detail = Detail(status.Id);

            Assert.Equal(Visibility.Visible, detail.ContentVisibility);
            Assert.False(detail.IsSelfStatus);
            Assert.Equal("nice", detail.StatusPack.Comments.Single().Text);
            Assert.Equal("chen", detail.StatusPack.LikeUsers.Single().Uid);
            Assert.Equal("chen", detail.StatusPack.ReshareUsers.Single().Uid);
            // Opening the reshare's id resolves to the original status, so the detail's
            // TimelineItem carries the original id rather than the reshare's.
            Assert.Equal(status.Id, Detail(reshare.Id).TimelineItem.Id);
        }

        [Fact]
        public void LikeAndReshareAreUndoneFromTheDetail()
        {
            var zhou = TokenOf("zhou", "zhou123");
            Post(zhou, "like me");
            var id = Newest(zhou).Id;
            SignIn("lin", "lin123");
            var detail = Detail(id);
            var changed = new System.Collections.Concurrent.ConcurrentQueue<string>();
            // Every raised property name is recorded, so the test checks notifications as well as
            // final values.
            detail.PropertyChanged += (s, e) => changed.Enqueue(e.PropertyName);

            // Like toggles: the first call likes and a second call on the same detail unlikes.
            // Each call is finished once the liker list reaches 1 or 0 and IsBusy clears.
            detail.Like(null);
            Eventually(() => detail.StatusPack.LikeUsers.Length == 1 && !detail.IsBusy);
            Assert.True(detail.HaveLiked);
            Assert.Contains("HaveLiked", changed);
            // A like also raises IsSelfStatus, not only HaveLiked.
            Assert.Contains("IsSelfStatus", changed);
            detail.Like(null);
            Eventually(() => detail.StatusPack.LikeUsers.Length == 0 && !detail.IsBusy);
            Assert.False(detail.HaveLiked);

            detail.Reshare(null);
            Eventually(() => detail.HaveReshared && !detail.IsBusy);
            Assert.NotEqual(0UL, detail.ResharedId);
            // On a status the viewer does not own, DeleteStatus removes the viewer's reshare,
            // leaving HaveReshared false and ReshareId back at 0.
            detail.DeleteStatus(null);
            Eventually(() => !detail.HaveReshared && !detail.IsBusy);
            Assert.Equal(0UL, detail.TimelineItem.ReshareId);
        }

        [Fact]
        public void YourOwnStatusAndACommentOnItAreDeleted()
        {
            SignIn("lin", "lin123");
            var lin = TokenOf("lin", "lin123");
            Post(lin, "to be deleted");
            var id = Newest(lin).Id;
            Comment(TokenOf("zhou", "zhou123"), id, "gone soon");
            var detail = Detail(id);
            // The signed-in account wrote this status, so the detail reports it as its own and
            // lets that account delete a comment written by another account.
            Assert.True(detail.IsSelfStatus);

            detail.DeleteComment(detail.StatusPack.Comments.Single().Id, null);
            Eventually(() => detail.StatusPack.Comments.Length == 0 && !detail.IsBusy);

            Run(done => detail.DeleteStatus(done));
            // A fresh detail of the deleted id loads with its content collapsed instead of
            // throwing.
            Assert.Equal(Visibility.Collapsed, Detail(id).ContentVisibility);
        }
    }
}
