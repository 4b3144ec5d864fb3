/*
 * Follower tab. InitializeData loads the first page of users who follow the given user, and
 * MoreFollower appends later pages. Both point FollowerUsers at the service's own FollowerUsers
 * collection by reference, so the view shows the same collection the service fills.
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
    public class FollowerViewModel : FollowViewModel
    {
        #region Fields
		private bool m_IsInitializedData = false;
        private ObservableCollection<User> m_FollowerUsers;
        #endregion

        #region Properties
        /// <summary>
        /// FollowerUsers
        /// </summary>
        public ObservableCollection<User> FollowerUsers
        {
            get { return m_FollowerUsers; }
            set { m_FollowerUsers = value; this.OnPropertyChanged("FollowerUsers"); }
        }
        #endregion

        #region Constructors
        public FollowerViewModel(UInt64 userId)
            : base(userId, "被关注")
        {
        }
        #endregion

        #region Methods
        public override void InitializeData()
        {
			if (this.m_IsInitializedData == true)
				return;
			// The service collection is emptied before page 1 loads so leftovers from an earlier
			// load are not shown. The done flag is set only in the callback, so a second call made
			// before that callback fires clears the collection and loads again.
			this.UserServices.FollowerUsers.Clear();
            this.IsBusy = true;
            this.UserServices.LoadFollower(1, (usersAdded) =>
            {
                this.FollowerUsers = this.UserServices.FollowerUsers;
				this.m_IsInitializedData = true;
                this.IsBusy = false;
				if (this.FollowerUsers != null)
					this.UpdateData(this.FollowerUsers);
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

        public void MoreFollower()
        {
            this.IsBusy = true;
            // Integer division gives the next page number: with 45 users held and a Count of 20,
            // 45 / 20 + 1 = 3.
            int startPage = this.FollowerUsers.Count / this.UserServices.Count + 1;
            this.UserServices.MoreFollower(startPage, () =>
            {
                this.FollowerUsers = this.UserServices.FollowerUsers;
                this.IsBusy = false;
            });
        }
        #endregion
    }
}
