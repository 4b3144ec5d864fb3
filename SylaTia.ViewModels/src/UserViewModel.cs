/*
 * Backs a profile page for one user id, pairing the UserServices and TimelineServices that
 * DBSDataServices returns for that id. InitializeData loads the user first and loads the user's
 * timeline only on success, setting the follow button text in between. ContentVisibility becomes
 * visible only after both loads, when the user exists and the timeline is not empty. Follow
 * changes go through UserServices and update the passed User object in their callbacks, and
 * MoreTimeline loads further timeline items.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using SylaTia.Models;
using SylaTia.Services;
using SylaTia.Utils;

namespace SylaTia.ViewModels
{
    public class UserViewModel : PivotItemViewModel
    {
        private bool m_IsBusy;
        private Visibility m_ContentVisibility = Visibility.Collapsed;
        private bool m_IsInitializedUserInfoData = false;
        private bool m_IsInitializedTimelineData = false;
        /// <summary>
        /// Default label until a user loads; InitializeData then picks the follow or unfollow text.
        /// </summary>
        private string m_AppBtnText = "关注";

        private UserServices m_UserServices;
        private User m_User;
        private TimelineServices m_TimelineServices;

        //Binding属性
        public Visibility ContentVisibility
        {
            get { return m_ContentVisibility; }
            set
            {
                m_ContentVisibility = value;
                OnPropertyChanged("ContentVisibility");
            }
        }

        public string AppBtnText
        {
            get { return m_AppBtnText; }
            set
            {
                m_AppBtnText = value;
                OnPropertyChanged("AppBtnText");
            }
        }

        public bool IsBusy
        {
            get { return m_IsBusy; }
            set
            {
                m_IsBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public UserServices UserServices
        {
            get
            {
                return m_UserServices;
            }
        }

        public User User
        {
            get
            {
                return m_User;
            }
            set
            {
                m_User = value;
                OnPropertyChanged("User");
            }
        }

        public ObservableCollection<TimelineItem> Items
        {
            get
            {
                // Returns the service's collection itself, so items added by MoreTimeline appear
                // in bindings without a new property event. It is null only when no timeline
                // service is held.
                if (m_TimelineServices != null)
                {
                    return m_TimelineServices.Items;
                }
                else
                {
                    return null;
                }
            }
        }

        public UserViewModel(UInt64 userId)
            : base(userId == 0 || userId == DBSDataServices.Instance.CurrentUserId ? "我的主页" : "个人主页")
        {
            m_UserServices = DBSDataServices.Instance.GetUserServices(userId);
            m_TimelineServices = DBSDataServices.Instance.GetTimelineServices(userId);
        }

        public void InitializeData()
        {
            // Skipped only after both user info and timeline have loaded. When the user comes back
            // null, the timeline flag stays false, so a later call tries again.
            if (!(m_IsInitializedUserInfoData && m_IsInitializedTimelineData))
            {
                IsBusy = true;
                m_UserServices.LoadUser((user, haveResult) =>
                {
                    m_IsInitializedUserInfoData = true;
                    // IsBusy drops between the two loads and is raised again before the timeline
                    // load.
                    IsBusy = false;
                    if (user != null)
                    {
                        IsBusy = true;
                        User = user;
                        // The unfollow label appears only for another user who is already
                        // followed; one's own page always shows the follow label.
                        AppBtnText = (User.Id != DBSDataServices.Instance.CurrentUserId && User.Following) ? "取消关注" : "关注";

                        m_TimelineServices.Load(() =>
                        {
                            m_IsInitializedTimelineData = true;
                            IsBusy = false;

                            // Content shows only when at least one timeline item has loaded for a
                            // known user.
                            if (Items.Count != 0 && User != null)
                            {
                                ContentVisibility = Visibility.Visible;
                            }
                        });
                    }
                    else if (haveResult)
                    {
                        // A null user with a result means the lookup answered without a user; the
                        // message appears only while connected.
                        if (!NetworkHelper.IsConnected)
                        {
                            return;
                        }

                        MessageBox.Show("用户不存在，请返回上一页。");
                    }
                });
            }
        }

        public void AddFollowing(User userToAdd)
        {
            UserServices.AddFollowing(userToAdd.Id, () =>
            {
                // Set in the service callback, on the same User object the caller passed.
                userToAdd.Following = true;
            });
        }

        public void RemoveFollowing(User userToRemove)
        {
            UserServices.RemoveFollowing(userToRemove.Id, () =>
            {
                userToRemove.Following = false;
            });
        }

        public void MoreTimeline()
        {
            IsBusy = true;
            // Appends the next items to the shared Items collection, and IsBusy clears in the
            // callback.
            m_TimelineServices.More(() => { IsBusy = false; });
        }
    }
}
