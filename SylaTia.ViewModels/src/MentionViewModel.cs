/*
 * Mentions tab state. InitializeData fetches the notification service, empties its mention
 * collection, loads mentions once and binds Mentions to that same collection. More and Refresh ask
 * the service to extend or reload it, using the reference InitializeData stored, so InitializeData
 * must run first. ContentVisibility is Visible only when no mentions are present, and IsBusy
 * brackets every request.
 */
using System;
using System.ComponentModel;
using System.Windows;

using SylaTia.Models;
using SylaTia.Services;
using System.Collections.ObjectModel;

namespace SylaTia.ViewModels
{
	public class MentionViewModel : INotifyPropertyChanged
	{
		#region Fields
		private NotificationServices m_NotificationServices;
		/// <summary>
		/// Starts collapsed so the empty-state content stays hidden until a load has finished.
		/// </summary>
		private Visibility m_ContentVisibility = Visibility.Collapsed;
		private ObservableCollection<CommentMentions> m_Mentions;

		private bool m_IsInitializedData = false;
		private bool m_IsBusy;
		#endregion

		#region Properties
		/// <summary>
		/// ContentVisibility
		/// </summary>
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
		/// Mentions
		/// </summary>
		public ObservableCollection<CommentMentions> Mentions
		{
			get { return m_Mentions; }
			set { m_Mentions = value; OnPropertyChanged("Mentions"); }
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
		public MentionViewModel()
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
			// Clearing before the load keeps mentions from an earlier session out of the first
			// page. The done flag is set only in the callback.
			if (this.NotificationServices.MentionCollection.Count != 0)
				this.NotificationServices.MentionCollection.Clear();
			this.NotificationServices.LoadMention(0, UInt64.MaxValue, (mentions) =>
			{
				this.Mentions = this.NotificationServices.MentionCollection;
				this.ContentVisibility = this.Mentions.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
				this.IsBusy = false;
				this.m_IsInitializedData = true;
			});
		}

		public void More()
		{
			this.IsBusy = true;
			// Only Refresh and the first load recompute ContentVisibility, so an empty state shown
			// after the first load stays until a Refresh.
			this.m_NotificationServices.MoreMention(() => { this.IsBusy = false; });
		}

		public void Refresh()
		{
			this.IsBusy = true;
			this.m_NotificationServices.RefreshMention(() =>
			{
				this.ContentVisibility = this.Mentions.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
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
