/*
 * Holds the signed-in session as a single-instance store that persists one Token under
 * "DBSServices.json" and hands out the Garmelia service objects built from it. On first access the
 * constructor reloads a saved token and restores the session, while Login replaces the token after
 * a successful request and Logout wipes it along with the whole isolated store.
 * InitializeAuthentication is the shared step after either path: it marks the user authenticated
 * and recreates the per-session caches. Every Get method reads m_Token, so callers need to be
 * authenticated before asking for services.
 */
using SylaTia.Models;
using SylaTia.Utils;
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Windows;
namespace SylaTia.Services {
    public class DBSDataServices : JsonDataStore<Token> {
        #region private fields
        private Token m_Token;
        /// <summary>
        /// Caches one TimelineServices per category so each category keeps its own list and file;
        /// it is recreated on each authentication and set to null on Logout.
        /// </summary>
        private Dictionary<string, TimelineServices> m_TimelineServicesDictionary;
        private NotificationServices m_NotificationServices;
        /// <summary>
        /// Exists only while authenticated: InitializeAuthentication creates it and Logout disposes
        /// it and sets it back to null.
        /// </summary>
        private NotificationsStatsServices m_NotificationsStatsServices;
        /// <summary>
        /// Shared instance for the signed-in user's own profile, reused by GetUserServices for id 0
        /// or the current id.
        /// </summary>
        private UserServices m_SelfUserServices;
        private static DBSDataServices m_Instance;
        #endregion
        #region properties
        /// <summary>
        /// Set only by Login, so a session restored from storage at start-up leaves it null.
        /// </summary>
        public string UserName { get; private set; }
        public bool IsAuthenticated { get; private set; }
        #endregion
        #region public events
        public event EventHandler<ResponseReceivedEventArgs> LoggedIn;
        #endregion

        #region public methods
        /// <summary>
        /// Returns 0 when no token is held, which is the same value the Get methods treat as
        /// meaning the current user.
        /// </summary>
        public ulong CurrentUserId {
            get {
                if (m_Token != null) {
                    return m_Token.GarmeliaUserId;
                }
                return 0;
            }
        }

        /// <summary>
        /// Created lazily on first access, which also runs the constructor's storage load.
        /// </summary>
        public static DBSDataServices Instance {
            get {
                if (m_Instance == null) {
                    m_Instance = new DBSDataServices();
                }
                return m_Instance;
            }
        }

        /// <summary>
        /// A stored list with any entries means a previous Login committed a token; its first entry
        /// restores the session without a network call.
        /// </summary>
        private DBSDataServices() : base("DBSServices.json") {
            IsAuthenticated = false;
            this.LoadItemsFromIsolatedStorage();
            if (this.Items.Count != 0) {
                m_Token = Items[0];
                InitializeAuthentication();
            }
        }

        public TimelineServices GetTimelineServices() {
            return GetTimelineServices("");
        }
        /// <summary>
        /// The empty string is the default home timeline, so GetTimelineServices() and
        /// GetTimelineServices("") share the same cached instance.
        /// </summary>
        public TimelineServices GetTimelineServices(string category) {
            if (!this.m_TimelineServicesDictionary.ContainsKey(category)) {
                m_TimelineServicesDictionary[category] = new TimelineServices(m_Token, category);
            }
            return m_TimelineServicesDictionary[category];
        }

        /// <summary>
        /// Not cached: each call builds a fresh user timeline, with 0 standing for the signed-in
        /// user's own id.
        /// </summary>
        public TimelineServices GetTimelineServices(ulong uid) {
            if (uid == 0) {
                return new TimelineServices(m_Token, m_Token.GarmeliaUserId);
            } else {
                return new TimelineServices(m_Token, uid);
            }
        }

        public NotificationServices GetNotificationServices() {
            // Builds a new instance on each call and overwrites the field, so earlier instances
            // are not reused.
            m_NotificationServices = new NotificationServices(m_Token);
            return m_NotificationServices;
        }

        public NotificationsStatsServices GetNotificationsStatsServices() {
            // Returns null before authentication or after Logout.
            return m_NotificationsStatsServices;
        }
        public UserServices GetUserServices(ulong userId) {
            if (userId == 0 || userId == m_Token.GarmeliaUserId) {
                if (m_SelfUserServices == null) {
                    m_SelfUserServices = new UserServices(this.m_Token);
                }
                return m_SelfUserServices;
            } else {
                return new UserServices(this.m_Token, userId);
            }
        }

        #endregion
        #region service methods

        /// <summary>
        /// Authenticate with username and password
        /// </summary>
        /// <param name="username">Username</param>
        /// <param name="password">Password</param>
        public void Login(string username, string password) {
            // Username and password are URI-escaped because they are formatted straight into the
            // login URL along with the API key and secret.
            var url = String.Format(GarmeliaAPI.LoginUrl, ApplicationConfiguration.GarmeliaAPIKey, ApplicationConfiguration.GarmeliaAPISecretKey, System.Uri.EscapeDataString(username), System.Uri.EscapeDataString(password));
            try {
                var httpHelper = HttpHelper.CreateHttpRequest(url, HttpMethod.Post);
                httpHelper.BeginRequest((s, e) => {
                    // On success the stored list is replaced with the single new token and
                    // committed before InitializeAuthentication, so the constructor can restore it
                    // on the next start.
                    if (e.Error == null) {
                        m_Token = e.Result.Deserialize<Token>();
                        this.Items.Clear();
                        this.Items.Add(m_Token);
                        this.Commit();
                        this.UserName = username;
                        InitializeAuthentication();
                    }
                    // Raised whether the request succeeded or failed; subscribers check e.Error.
                    if (LoggedIn != null) {
                        LoggedIn(s, e);
                    }
                });
            } catch {
                // If the request cannot even be created, subscribers get null sender and null
                // arguments, so handlers must allow for null.
                if (LoggedIn != null) {
                    LoggedIn(null, null);
                }
            }
        }

        public void Logout() {
            this.Items.Clear();
            this.Commit();
            // Removes the application's entire isolated store, not just this class's file, and the
            // app settings are cleared after it.
            using (var store = IsolatedStorageFile.GetUserStoreForApplication()) {
                store.Remove();
            }
            IsolatedStorageSettings.ApplicationSettings.Clear();
            if (this.m_NotificationsStatsServices != null) {
                this.m_NotificationsStatsServices.Dispose();
                this.m_NotificationsStatsServices = null;
            }
            this.m_TimelineServicesDictionary = null;
            this.m_SelfUserServices = null;
            this.IsAuthenticated = false;
        }

        private void InitializeAuthentication() {
            IsAuthenticated = true;
            this.m_TimelineServicesDictionary = new Dictionary<string, TimelineServices>();
            this.m_NotificationsStatsServices = new NotificationsStatsServices(this.m_Token);
            try {
                // GetUserServices reads m_Token, so this must run after the token is set; any
                // exception is swallowed so a failed followings load does not undo authentication.
                this.GetUserServices(this.m_Token.GarmeliaUserId).LoadInFollowings(null);
            } catch {
            }
        }
        #endregion
    }
}
