/*
 * Base for the follower and following tabs. The constructor fetches the user-service object for
 * one user id from the shared DBSDataServices instance, and subclasses load their lists through
 * it. UpdateData marks each listed user so the add-following control is hidden for the signed-in
 * user and shown for everyone else. Add and Remove ask the service to change a follow and flip the
 * user's Following flag only when the service calls back.
 */
using System;

using SylaTia.Models;
using SylaTia.Services;
using SylaTia.Utils;
using System.Collections.ObjectModel;
using System.Windows;

namespace SylaTia.ViewModels
{
    public abstract class FollowViewModel : PivotItemViewModel
    {
        #region Fields
        private bool m_IsBusy;
        private UserServices m_UserServices;
		private User m_User;
        #endregion

        #region Properties
        /// <summary>
        /// IsBusy
        /// </summary>
        public bool IsBusy
        {
            get { return m_IsBusy; }
            set { m_IsBusy = value; this.OnPropertyChanged("IsBusy"); }
        }

        /// <summary>
        /// UserServices
        /// </summary>
        public UserServices UserServices
        {
            get { return m_UserServices; }
        }

        /// <summary>
        /// 用户
        /// </summary>
        public User User
        {
        	get { return m_User; }
        	set { m_User = value; OnPropertyChanged("User"); }
        }
        #endregion

        #region Constructors
        protected FollowViewModel(UInt64 userId,string header)
            : base(header)
        {
			// The service is picked once here for this user id, and every later load and follow
			// change goes through this instance.
			this.m_UserServices =DBSDataServices.Instance.GetUserServices(userId);
        }
        #endregion

        #region Methods
        public virtual void InitializeData()
        {
        }

		protected void UpdateData(ObservableCollection<User> users)
		{
			foreach(User user in users)
			{
				if (user.Id == DBSDataServices.Instance.CurrentUserId)
				{
					user.AddFollowingVisibility = Visibility.Collapsed;
				}
				else
				{
					user.AddFollowingVisibility = Visibility.Visible;
				}
			}
		}

        public void Add(User userToAdd)
        {
            // Following is set inside the callback, so a bound view shows the change only after
            // the service reports back.
            this.UserServices.AddFollowing(userToAdd.Id, () =>
            {
                userToAdd.Following = true;
            });
        }

        public void Remove(User userToRemove)
        {
            this.UserServices.RemoveFollowing(userToRemove.Id, () =>
            {
                userToRemove.Following = false;
            });
        }
        #endregion
    }
}
