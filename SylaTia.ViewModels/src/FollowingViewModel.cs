/*
 * Following tab. InitializeData loads the first page of users the given user follows, and
 * MoreFollowing appends later pages. FollowingUsers is bound to the service's FollowingUsers
 * collection itself, so additions the service makes appear directly in the view.
 */
using System;
using System.Collections.Generic;

using SylaTia.Models;
using SylaTia.Services;
using SylaTia.Utils;
using System.Collections.ObjectModel;
using System.Windows;

namespace SylaTia.ViewModels
{
    public class FollowingViewModel : FollowViewModel
    {
        #region Fields
		private bool m_IsInitializedData = false;
        private ObservableCollection<User> m_FollowingUsers;
        #endregion

        #region Properties
        /// <summary>
        /// FollowingUsers
        /// </summary>
        public ObservableCollection<User> FollowingUsers
        {
            get { return m_FollowingUsers; }
            set { m_FollowingUsers = value; this.OnPropertyChanged("FollowingUsers"); }
        }
        #endregion

        #region Constructors
        public FollowingViewModel(UInt64 userId)
            : base(userId, "关注")
        {
        }
        #endregion

        #region Methods
        public override void InitializeData()
        {
			if (this.m_IsInitializedData == true)
				return;
			// Emptying the shared collection first keeps users from an earlier load out of page 1.
			// The once-only flag is set only when the callback fires, so repeated calls before
			// then each start a fresh load.
			this.UserServices.FollowingUsers.Clear();
            this.IsBusy = true;
            this.UserServices.LoadFollowing(1, (usersAdded) =>
            {
                this.FollowingUsers = this.UserServices.FollowingUsers;
				this.m_IsInitializedData = true;
                this.IsBusy = false;
				if (this.FollowingUsers != null)
					this.UpdateData(this.FollowingUsers);
            });
        }

        public void AddFollowing(User userToAdd)
        {
            this.Add(userToAdd);
        }

        public void RemoveFollowing(User userToRemove)
        {
            this.Remove(userToRemove);
        }

        public void MoreFollowing()
        {
            this.IsBusy = true;
            // The page to fetch is whole pages already held plus one: 20 users held with a Count
            // of 20 gives 20 / 20 + 1 = 2.
            int startPage = this.FollowingUsers.Count / this.UserServices.Count + 1;
            this.UserServices.MoreFollowing(startPage, () =>
            {
                this.FollowingUsers = this.UserServices.FollowingUsers;
                this.IsBusy = false;
            });
        }
        #endregion
    }
}
