/*
 * Notifications tab state, following the same flow as the mentions tab. A one-time InitializeData
 * fetches the notification service, empties its notification collection, loads with the bounds 0
 * and UInt64.MaxValue, and binds Notifications to that collection. More, Refresh and DeleteData go
 * through the service reference set there, so they expect InitializeData to have run.
 * ContentVisibility is made Visible only when the list is empty.
 */
using System;
using System.ComponentModel;
using System.Windows;

using SylaTia.Models;
using SylaTia.Services;
using System.Collections.ObjectModel;

namespace SylaTia.ViewModels
{
	public class NotificationViewModel : INotifyPropertyChanged
	{
		#region Fields
		private NotificationServices m_NotificationServices;
		private Visibility m_ContentVisibility = Visibility.Collapsed;
		private ObservableCollection<Notification> m_Notifications;

		private bool m_IsInitializedData = false;
		private bool m_IsBusy;
		#endregion

		#region Properties
		public Visibility ContentVisibility
		{
			get { return m_ContentVisibility; }
			set { m_ContentVisibility = value; OnPropertyChanged("ContentVisibility"); }
		}

		public NotificationServices NotificationServices
		{
			get { return m_NotificationServices; }
		}

		/// <summary>
		/// Notifications
		/// </summary>
		public ObservableCollection<Notification> Notifications
		{
			get { return m_Notifications; }
			set { m_Notifications = value; OnPropertyChanged("Notifications"); }
		}

		/// <summary>
		/// IsBusy
		/// </summary>
		public bool IsBusy
		{
			get { return m_IsBusy; }
			set { m_IsBusy = value; OnPropertyChanged("IsBusy"); }
		}
		#endregion

		#region Constructors
		public NotificationViewModel()
		{
		}
		#endregion

		#region Methods
		/// <summary>
		/// 刷新数据
		/// </summary>
		public void InitializeData()
		{
			if (this.m_IsInitializedData)
				return;

			this.IsBusy = true;
			m_NotificationServices = DBSDataServices.Instance.GetNotificationServices();
			// Emptying first keeps notifications from an earlier load out of the list. The
			// once-only flag is set only after the callback fires.
			if (this.NotificationServices.NotificationCollection.Count != 0)
				this.NotificationServices.NotificationCollection.Clear();

			this.NotificationServices.LoadNotification(0,UInt64.MaxValue, (notifications) =>
			{
				this.Notifications = this.NotificationServices.NotificationCollection;
				this.ContentVisibility = this.Notifications.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
				this.IsBusy = false;
				this.m_IsInitializedData = true;
			});
		}

		public void DeleteData()
		{
			// Hands the whole bound collection to the service with no callback. Before the first
			// load completes, Notifications is null and nothing is sent.
			if (this.Notifications != null)
				this.NotificationServices.DeleteNotification(this.Notifications, null);
		}

		public void More()
		{
			this.IsBusy = true;
			this.m_NotificationServices.MoreNotification(() => { this.IsBusy = false; });
		}

		public void Refresh()
		{
			this.IsBusy = true;
			this.m_NotificationServices.RefreshNotification(() =>
			{
				// Only Refresh re-evaluates the empty state; More leaves ContentVisibility as it
				// was.
				this.ContentVisibility = this.Notifications.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
				this.IsBusy = false;
			});
		}
		#endregion

		#region INotifyPropertyChanged Members
		public event PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null)
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion
	}
}
