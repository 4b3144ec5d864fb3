using System.Linq;
using System.Windows;
using SylaTia.Services;
using SylaTia.ViewModels;
using Xunit;

namespace SylaTia.Tests
{
    public class PeopleTests : ServerTest
    {
        /// <summary>
        /// Starts the load without waiting, because callers wait on different conditions: visible
        /// content, a loaded user, or busy ending.
        /// </summary>
        private static UserViewModel Profile(ulong userId)
        {
            var profile = new UserViewModel(userId);
            profile.InitializeData();
            return profile;
        }

        [Fact]
        public void AProfileShowsTheUserAndPagesTheirStatuses()
        {
            var zhou = TokenOf("zhou", "zhou123");
            for (int i = 1; i <= 22; i++)
            {
                Post(zhou, "z" + i);
            }
            SignIn("lin", "lin123");
            // Id 0 gives the own-profile header, which differs from the header checked below for
            // zhou.
            Assert.Equal("我的主页", new UserViewModel(0).Header);

            var profile = Profile(2);
            Eventually(() => profile.ContentVisibility == Visibility.Visible);

            Assert.Equal("个人主页", profile.Header);
            Assert.Equal("zhou", profile.User.Uid);
            // This button text is for a user lin already follows; the stranger check below expects
            // the other text.
            Assert.Equal("取消关注", profile.AppBtnText);
            // 22 statuses give a first page of 20 plus a footer. MoreTimeline then brings the
            // rest, newest first.
            Assert.Equal(21, profile.Items.Count);
            profile.MoreTimeline();
            Eventually(() => !profile.IsBusy);
            Assert.Equal(Enumerable.Range(1, 22).Reverse().Select(i => "z" + i), profile.Items.Where(s => !s.IsFooter).Select(s => s.Text));

            var stranger = Profile(4);
            Eventually(() => stranger.User != null && !stranger.IsBusy);
            Assert.Equal("关注", stranger.AppBtnText);
        }

        [Fact]
        public void AnUnknownUserLeavesNoContent()
        {
            SignIn("lin", "lin123");

            // No user 999 exists, so the load ends with no User and the content kept hidden.
            var profile = Profile(999);
            Eventually(() => !profile.IsBusy);

            Assert.Null(profile.User);
            Assert.Equal(Visibility.Collapsed, profile.ContentVisibility);
        }

        [Fact]
        public void FollowingPagesWithAFooterAndFollowersHideTheButtonOnYourself()
        {
            SignIn("lin", "lin123");
            // lin follows user 4 before the list loads, which makes three followed users.
            Run(done => DBSDataServices.Instance.GetUserServices(0).AddFollowing(4, done));
            var following = new FollowingViewModel(0);
            // Count 2 makes pages of two: three followed users give two plus a footer, and
            // MoreFollowing brings the third. Server order is not relied on, so both sides are
            // sorted.
            following.UserServices.Count = 2;

            following.InitializeData();
            Eventually(() => !following.IsBusy);
            Assert.Equal(3, following.FollowingUsers.Count);
            Assert.True(following.FollowingUsers[2].IsFooter);
            following.MoreFollowing();
            Eventually(() => !following.IsBusy);
            Assert.Equal(new[] { "zhou", "chen", "mike" }.OrderBy(u => u), following.FollowingUsers.Select(u => u.Uid).OrderBy(u => u));

            var followers = new FollowerViewModel(2);
            followers.InitializeData();
            Eventually(() => !followers.IsBusy);
            // Among zhou's followers, the follow button is hidden on lin's own entry and shown for
            // chen.
            Assert.Equal(Visibility.Collapsed, followers.FollowerUsers.Single(u => u.Uid == "lin").AddFollowingVisibility);
            Assert.Equal(Visibility.Visible, followers.FollowerUsers.Single(u => u.Uid == "chen").AddFollowingVisibility);
        }

        [Fact]
        public void FollowAndUnfollowFlipTheUserAndTheServersLists()
        {
            SignIn("lin", "lin123");
            var profile = Profile(4);
            Eventually(() => profile.User != null && !profile.IsBusy);

            // Following user 4 sets that user's Following flag when the call returns, and lin then
            // appears among user 4's followers.
            profile.AddFollowing(profile.User);
            Eventually(() => profile.User.Following);
            var followers = new FollowerViewModel(4);
            followers.InitializeData();
            Eventually(() => !followers.IsBusy);
            Assert.Contains(followers.FollowerUsers, u => u.Uid == "lin");

            var following = new FollowingViewModel(0);
            following.InitializeData();
            Eventually(() => !following.IsBusy);
            var mike = following.FollowingUsers.Single(u => u.Uid == "mike");
            // Unfollowing mike clears his flag. A fresh load of user 4's followers then holds no
            // real user, which ties user 4 to mike.
            following.RemoveFollowing(mike);
            Eventually(() => !mike.Following);

            var after = new FollowerViewModel(4);
            after.InitializeData();
            Eventually(() => !after.IsBusy);
            Assert.DoesNotContain(after.FollowerUsers, u => !u.IsFooter);
        }

        [Fact]
        public void AFailedFollowerPageEndsTheBusyState()
        {
            SignIn("lin", "lin123");
            // The server is stopped before loading, so the follower page fails. Busy must still
            // end, and the list stays empty.
            StopServer();

            var followers = new FollowerViewModel(2);
            followers.InitializeData();
            Eventually(() => !followers.IsBusy);

            Assert.Empty(followers.FollowerUsers);
        }
    }
}
