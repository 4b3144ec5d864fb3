/*
 * Loads a user's profile, pages through that user's following and follower lists, and sends follow
 * and unfollow posts. Each list is kept in an observable collection and fetched 50 entries per
 * page, with the caller passing the page number. The target user defaults to the token's own user
 * id. Both list loads go through one helper guarded by a single busy flag, so only one following
 * or follower request runs at a time and a call made meanwhile is dropped without its callback. A
 * footer user with IsFooter set marks a list that may continue.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SylaTia.Models;
using SylaTia.Utils;

namespace SylaTia.Services
{
    public class UserServices
    {
        /// <summary>
        /// Supplies the headers for every request.
        /// </summary>
        private Token m_Token;

        /// <summary>
        /// User whose profile, following list and follower list are fetched.
        /// </summary>
        private ulong m_UserId;

        public ObservableCollection<User> FollowingUsers
        {
            get;
            private set;
        }

        public ObservableCollection<User> FollowerUsers
        {
            get;
            private set;
        }

        /// <summary>
        /// Filled only by LoadInFollowings, which appends without clearing.
        /// </summary>
        public ObservableCollection<InFollowing> InFollowingUsers
        {
            get;
            private set;
        }

        public UserServices(Token token)
            : this(token, token.GarmeliaUserId)
        {
        }

        /// <summary>
        /// Page size sent as count; a page of exactly this size adds a footer.
        /// </summary>
        public int Count = 50;
        public UserServices(Token token, ulong userId)
        {
            m_Token = token;
            m_UserId = userId;
            FollowerUsers = new ObservableCollection<User>();
            FollowingUsers = new ObservableCollection<User>();
            InFollowingUsers = new ObservableCollection<InFollowing>();
        }

        /// <summary>
        /// The bool tells whether a request was started: (user, true) on success, (null, true) when
        /// the response failed, and (null, false) when creating the request threw.
        /// </summary>
        public void LoadUser(Action<User, bool> callback)
        {
            try
            {
                var uri = string.Format(GarmeliaAPI.UsersGet, m_UserId);
                var http = HttpHelper.CreateHttpRequest(uri, HttpMethod.Get, m_Token.ToHttpHeaders());

                http.BeginRequest((sender, args) =>
                {
                    if (args.Error == null)
                    {
                        var user = JsonSerializerHelper.Deserialize<User>(args.Result);
                        if (callback != null)
                        {
                            callback(user, true);
                        }
                    }
                    else if (callback != null)
                    {
                        callback(null, true);
                    }
                });
            }
            catch
            {
                callback(null, false);
            }
        }

        /// <summary>
        /// Loads one page of followed users and merges the batch into FollowingUsers before the
        /// callback receives it, or null on failure. If another list load is in flight, the call
        /// does nothing and the callback never runs.
        /// </summary>
        public void LoadFollowing(int page, Action<List<User>> callback)
        {
            var uri = string.Format(GarmeliaAPI.UsersFollowing, m_UserId);
            LoadFollowerOrFollowing(uri, page, usersAdd =>
                {
                    AddFollowUsersToList(usersAdd, FollowingUsers);
                    if (callback != null)
                    {
                        callback(usersAdd);
                    }
                });
        }

        /// <summary>
        /// Same as LoadFollowing but for followers and FollowerUsers, sharing the same busy flag.
        /// </summary>
        public void LoadFollower(int page, Action<List<User>> callback)
        {
            var uri = string.Format(GarmeliaAPI.UsersFollowers, m_UserId);
            LoadFollowerOrFollowing(uri, page, usersAdd =>
                {
                    AddFollowUsersToList(usersAdd, FollowerUsers);
                    if (callback != null)
                    {
                        callback(usersAdd);
                    }
                });
        }

        /// <summary>
        /// Shared by following and follower loads, so one in-flight request blocks the other list
        /// too.
        /// </summary>
        private bool m_IsLoadingFollowingUsers;

        private void LoadFollowerOrFollowing(string uriString, int page, Action<List<User>> callback)
        {
            if (m_IsLoadingFollowingUsers)
            {
                return;
            }
            
            // Set before the request and cleared only after the completion callback has run, or in
            // the catch when the request cannot be created.
            m_IsLoadingFollowingUsers = true;
            var parameters = new Dictionary<string, object>();
            parameters.Add("count", Count);
            parameters.Add("page", page);
            try
            {
                var http = HttpHelper.CreateHttpRequest(uriString, HttpMethod.Get, m_Token.ToHttpHeaders(), parameters);
                http.BeginRequest((sender, args) =>
                {
                    if (args.Error == null)
                    {
                        var users = JsonSerializerHelper.Deserialize<List<User>>(args.Result);
                        if (callback != null)
                        {
                            callback(users);
                        }
                    }
                    else if (callback != null)
                    {
                        callback(null);
                    }

                    m_IsLoadingFollowingUsers = false;
                });
            }
            catch
            {
                if (callback != null)
                {
                    callback(null);
                }
                m_IsLoadingFollowingUsers = false;
            }
        }

        /// <summary>
        /// For example, a 50-user page replaces any footer and gets a new one; a later page of 37
        /// users is appended with no footer, ending the list. A null batch leaves the list
        /// untouched.
        /// </summary>
        private void AddFollowUsersToList(List<User> usersAdd, ObservableCollection<User> userList)
        {
            if (usersAdd != null)
            {
                if (userList.Count > 0 && userList[userList.Count - 1].IsFooter)
                {
                    userList.RemoveAt(userList.Count - 1);
                }

                usersAdd.ForEach(userList.Add);

                if (usersAdd.Count == Count)
                {
                    AddFooter(userList);
                }
            }
        }

        private void AddFooter(ObservableCollection<User> userList)
        {
            userList.Add(new User() { IsFooter = true });
        }
        
        /// <summary>
        /// Posts a follow for userId with the application key from ApplicationConfiguration as
        /// source; the callback runs only on success. Unlike the load methods there is no try, so
        /// an error creating the request reaches the caller.
        /// </summary>
        public void AddFollowing(ulong userId, Action callback)
        {
            var uri = GarmeliaAPI.FriendshipsCreate;
            var parameters = new Dictionary<string, object>();
            parameters.Add("source", ApplicationConfiguration.GarmeliaAPIKey);
            parameters.Add("user_id", userId);
            var http = HttpHelper.CreateHttpRequest(uri, HttpMethod.Post, m_Token.ToHttpHeaders(), parameters);
            http.BeginRequest((sender, args) =>
                {
                    if (args.Error == null && callback != null)
                    {
                        callback();
                    }
                });
        }

        /// <summary>
        /// Mirror of AddFollowing against the destroy endpoint.
        /// </summary>
        public void RemoveFollowing(ulong userId, Action callback)
        {
            var uri = GarmeliaAPI.FriendshipsDestroy;
            var parameters = new Dictionary<string, object>();
            parameters.Add("source", ApplicationConfiguration.GarmeliaAPIKey);
            parameters.Add("user_id", userId);
            var http = HttpHelper.CreateHttpRequest(uri, HttpMethod.Post, m_Token.ToHttpHeaders(), parameters);
            http.BeginRequest((sender, args) =>
                {
                    if (args.Error == null && callback != null)
                    {
                        callback();
                    }
                });
        }

        /// <summary>
        /// Removes the last entry, expected to be the footer, before loading the given page; the
        /// caller tracks which page comes next.
        /// </summary>
        public void MoreFollowing(int page, Action callback)
        {
            FollowingUsers.RemoveAt(FollowingUsers.Count - 1);
            LoadFollowing(page, moreUsers =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                });
        }

        /// <summary>
        /// Follower counterpart of MoreFollowing, removing the footer from FollowerUsers first.
        /// </summary>
        public void MoreFollower(int page, Action callback)
        {
            FollowerUsers.RemoveAt(FollowerUsers.Count - 1);
            LoadFollower(page, moreUsers =>
                {
                    if (callback != null)
                    {
                        callback();
                    }
                });
        }

        /// <summary>
        /// Appends the fetched entries to InFollowingUsers without clearing, so a second call adds
        /// them again. The callback runs on success and on failure alike, with no way to tell them
        /// apart.
        /// </summary>
        public void LoadInFollowings(Action callback)
        {
            try
            {
                var uri = GarmeliaAPI.InFollowings;
                var http = HttpHelper.CreateHttpRequest(uri, HttpMethod.Get, m_Token.ToHttpHeaders());

                http.BeginRequest((sender, args) =>
                    {
                        if (args.Error == null)
                        {
                            var inFollowingUsers = JsonSerializerHelper.Deserialize<ObservableCollection<InFollowing>>(args.Result);
                            inFollowingUsers.ForEach(InFollowingUsers.Add);
                        }
                        if (callback != null)
                        {
                            callback();
                        }
                    });
            }
            catch
            {
                if (callback != null)
                {
                    callback();
                }
            }
        }
    }
}
