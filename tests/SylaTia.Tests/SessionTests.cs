using System.IO;
using System.IO.IsolatedStorage;
using SylaTia.Services;
using SylaTia.ViewModels;
using Xunit;

namespace SylaTia.Tests
{
    public class SessionTests : ServerTest
    {
        /// <summary>
        /// Returns the saved session file's content, or null when the file does not exist.
        /// </summary>
        private static string StoredToken()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists("DBSServices.json"))
                {
                    return null;
                }
                using (var reader = new StreamReader(store.OpenFile("DBSServices.json", FileMode.Open)))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        [Fact]
        public void SignInKeepsTheTokenAndLoadsTheFollowedUsers()
        {
            var e = SignIn("lin", "lin123");

            Assert.Null(e.Error);
            Assert.True(DBSDataServices.Instance.IsAuthenticated);
            Assert.Equal(1UL, DBSDataServices.Instance.CurrentUserId);
            Assert.Contains("access_token", StoredToken());
            // The followed users load after LoggedIn, so the test polls until lin's two followed
            // users are there.
            Eventually(() => DBSDataServices.Instance.GetUserServices(0).InFollowingUsers.Count == 2);
            Assert.Contains(DBSDataServices.Instance.GetUserServices(0).InFollowingUsers, u => u.Uid == "zhou");
        }

        [Fact]
        public void AWrongOrEmptyPasswordComesBackWithTheServersMessage()
        {
            // A wrong password, even one that only adds a character, gets the mismatch message. An
            // empty one gets the missing-parameter message, and none of them signs in.
            Assert.Equal("username_password_mismatch", SignIn("lin", "nope").Error.Message);
            Assert.Equal("username_password_mismatch", SignIn("lin", "lin123#").Error.Message);
            Assert.Equal("required_parameter_is_missing: password", SignIn("lin", "").Error.Message);
            Assert.False(DBSDataServices.Instance.IsAuthenticated);
        }

        [Fact]
        public void SignOutEmptiesTheStore()
        {
            SignIn("lin", "lin123");
            Assert.NotNull(TimelineViewModel.Instance);
            // The sound setting is turned on so the test can see sign-out reset it to false.
            ApplicationConfiguration.Instance.IsNotificationSound = true;

            // These calls run in the same order as ServerTest.SignOut; afterwards the token file
            // is gone.
            DBSDataServices.Instance.Logout();
            TimelineViewModel.ClearInstance();

            Assert.False(DBSDataServices.Instance.IsAuthenticated);
            Assert.Null(StoredToken());
            Assert.False(ApplicationConfiguration.Instance.IsNotificationSound);
        }
    }
}
