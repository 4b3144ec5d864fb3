/*
 * Collects the service's endpoint addresses as static format strings that callers fill with
 * string.Format. Status, user, mention and notification URLs share the https prefix of the
 * microblog API. Album and photo URLs use the http prefix and carry the API key read from
 * ApplicationConfiguration when this class initializes.
 */
using System;
using System.Windows;

namespace SylaTia.Services
{
    public class GarmeliaAPI
    {
        public GarmeliaAPI()
        {
            
        }

        #region Base API urls
        /// <summary>
        /// Static initializers run in textual order, so these prefixes must stay above the fields
        /// that use them. Moved below, they would still be null when concatenated, and the URLs
        /// would lose their prefix.
        /// </summary>
        private static string SylaTiaAPIUrlPrefix = (ApplicationConfiguration.GarmeliaServer ?? @"https://api.garmelia.com") + @"/shuo/";
        private static string GarmeliaAPIUrlPrefix = ApplicationConfiguration.GarmeliaServer ?? @"http://api.garmelia.com";
        #endregion

        #region Garmelia API
        

        #region OAuth

        /// <summary>
        /// Placeholders are filled in order: {0} client id, {1} client secret, {2} user name, {3}
        /// password.
        /// </summary>
        public static string LoginUrl = (ApplicationConfiguration.GarmeliaServer ?? @"https://www.garmelia.com") + @"/service/auth2/token?client_id={0}&client_secret={1}&redirect_uri=http://shuo.garmelia.com/&grant_type=password&username={2}&password={3}";

        #endregion
        #region API - Statuses
        public static string StatusesHomeTimeline = SylaTiaAPIUrlPrefix + @"statuses/home_timeline";
        public static string Statuses = SylaTiaAPIUrlPrefix + @"statuses/";
        public static string StatusesId = SylaTiaAPIUrlPrefix + @"statuses/{0}";
        public static string StatusesUserTimelineId = SylaTiaAPIUrlPrefix + @"statuses/user_timeline/{0}";
        #endregion

        #region API - Users
        public static string UsersGet = SylaTiaAPIUrlPrefix + @"users/{0}";
        public static string UsersFollowers = SylaTiaAPIUrlPrefix + @"users/{0}/followers";
        public static string UsersFollowing = SylaTiaAPIUrlPrefix + @"users/{0}/following";
	
        #endregion

        #region API - Mentions
        public static string InFollowings = SylaTiaAPIUrlPrefix + @"in/followings";
        public static string StatusesMentions = SylaTiaAPIUrlPrefix + @"statuses/mentions";
        public static string StatusesIdReshare = SylaTiaAPIUrlPrefix + @"statuses/{0}/reshare";
        public static string StatusesIdLike = SylaTiaAPIUrlPrefix + @"statuses/{0}/like";
        public static string StatusesIdComments = SylaTiaAPIUrlPrefix + @"statuses/{0}/comments";
        public static string StatusesDeleteComment = SylaTiaAPIUrlPrefix + @"statuses/comment/{0}";
        public static string FriendshipsCreate = SylaTiaAPIUrlPrefix + @"friendships/create";
        public static string FriendshipsDestroy = SylaTiaAPIUrlPrefix + @"friendships/destroy";
        public static string FriendshipsShow = SylaTiaAPIUrlPrefix + @"friendships/show";
        public static string Mentions = SylaTiaAPIUrlPrefix + @"mentions/";
        #endregion

        #region API - Notifications

        public static string Notifications = SylaTiaAPIUrlPrefix + @"notifications/";
        public static string NotificationsStats = SylaTiaAPIUrlPrefix + @"notifications/stats";

        #endregion

        #region API - Photo Api 
        /// <summary>
        /// The key is concatenated once, at type initialization. Changing
        /// ApplicationConfiguration.GarmeliaAPIKey later does not alter these strings.
        /// </summary>
        public static string Album = GarmeliaAPIUrlPrefix + @"/album/{0}?alt=json&apikey=" + ApplicationConfiguration.GarmeliaAPIKey;
        /// <summary>
        /// {0} is the album id, {1} the page size and {2} the start index, matching the arguments
        /// of PhotoServices.LoadAlbumPhotos. For album 5 with 20 and 1, the query reads
        /// alt=json&amp;max-results=20&amp;start-index=1 followed by the key.
        /// </summary>
        public static string AlbumPhotos = GarmeliaAPIUrlPrefix + @"/album/{0}/photos?alt=json&max-results={1}&start-index={2}&apikey=" + ApplicationConfiguration.GarmeliaAPIKey;
        public static string Photo = GarmeliaAPIUrlPrefix + @"/photo/{0}?alt=json&apikey=" + ApplicationConfiguration.GarmeliaAPIKey;
	
        #endregion

        #endregion
    }

    /// <summary>
    /// Carries one deserialized stats result from NotificationsStatsServices to NewNotification
    /// handlers.
    /// </summary>
    public class NotifEventArgs : EventArgs
    {
        public SylaTia.Models.NotificationsStats NotificationStats { get; set; }
    }
}
