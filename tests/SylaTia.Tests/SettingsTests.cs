/*
 * Checks that settings written through one SettingViewModel are read back by later instances, and
 * that the mention picker filters followed users and ties the selection to the typed text. Each
 * test signs in before it builds any view model.
 */
using System.Linq;
using Microsoft.Phone.Controls;
using SylaTia.Models;
using SylaTia.Services;
using SylaTia.ViewModels;
using Xunit;

namespace SylaTia.Tests
{
    public class SettingsTests : ServerTest
    {
        [Fact]
        public void SettingsAreKeptAndReadBack()
        {
            SignIn("lin", "lin123");
            Assert.NotNull(TimelineViewModel.Instance);
            var settings = new SettingViewModel();
            // A fresh account reports interval 2 and the "已关闭" sound text before anything is set.
            Assert.Equal(2, settings.NotificationInterval);
            Assert.Equal("已关闭", settings.IsNotificationSoundText);

            settings.NotificationInterval = 1;
            settings.IsNotificationSound = true;
            ApplicationConfiguration.Instance.LockedOrientations = SupportedPageOrientation.Portrait;

            // A second instance reads back what the first one wrote, so each setter stores its
            // value at once, with no separate save call.
            var again = new SettingViewModel();
            Assert.Equal(1, again.NotificationInterval);
            Assert.Equal("已开启", again.IsNotificationSoundText);
            Assert.Equal(SupportedPageOrientation.Portrait, ApplicationConfiguration.Instance.LockedOrientations);

            // Writing through the second instance also persists, since a third instance then sees
            // 3.
            again.NotificationInterval = 3;
            Assert.Equal(3, new SettingViewModel().NotificationInterval);
        }

        [Fact]
        public void PickingAMentionFiltersByNameUidOrPinyin()
        {
            SignIn("lin", "lin123");
            // Wait until both followed users are loaded, or the picker's view could start with
            // fewer than two entries.
            Eventually(() => DBSDataServices.Instance.GetUserServices(0).InFollowingUsers.Count == 2);
            var select = new SelectMentionViewModel();
            // The delegate is rebuilt on each call, so every check reads the view as filtered by
            // the current input.
            var uids = new System.Func<string[]>(() => select.FollowingUsersView.Cast<InFollowing>().Select(u => u.Uid).ToArray());

            Assert.Equal(2, uids().Length);
            select.UserInputText = "周";
            Assert.Equal(new[] { "zhou" }, uids());
            // Upper-case "CHEN" still matches uid "chen", so uid matching ignores case. "ming"
            // then matches only through the pinyin of the display name.
            select.UserInputText = "CHEN";
            Assert.Equal(new[] { "chen" }, uids());
            select.UserInputText = "ming";
            Assert.Equal(new[] { "zhou" }, uids());

            // Choosing the one remaining user writes its display name into the input and enables
            // OK. Typing anything else afterwards drops the selection and disables OK again.
            select.SelectedUser = select.FollowingUsersView.Cast<InFollowing>().Single();
            Assert.Equal("周明", select.UserInputText);
            Assert.True(select.IsApplicationBarOkButtonEnabled);

            select.UserInputText = "周明x";
            Assert.Null(select.SelectedUser);
            Assert.False(select.IsApplicationBarOkButtonEnabled);
        }
    }
}
