/*
 * Shared composer base. AddMention records a user and appends "@name " to Text. Post rewrites
 * those display-name mentions into uid mentions, then hands off to the subclass's PostAsync and
 * clears IsBusy when it reports back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using SylaTia.Models;
using SylaTia.Services;

namespace SylaTia.ViewModels
{
	public abstract class NewStatusViewModel : INotifyPropertyChanged
	{
		#region Fields
		private string m_Text = "";
		private bool m_IsBusy;
		private List<InFollowing> m_MentionUserList = new List<InFollowing>();

		#endregion

		#region Properties
		/// <summary>
		/// Text
		/// </summary>
		public string Text
		{
			get { return m_Text; }
			set { m_Text = value; OnPropertyChanged("Text"); }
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
		protected NewStatusViewModel()
		{
		}
		#endregion

		#region Methods
		public void Post(Action<Error> callback)
		{
			this.IsBusy = true;
			// Longest names are replaced first so that a name which starts with another is
			// replaced whole. With Ann and Anna, replacing @Ann first would turn @Anna into Ann's
			// uid followed by a trailing "a". The rewritten text is stored back in Text.
			foreach(InFollowing user in this.m_MentionUserList.OrderByDescending(u => u.UserName.Length))
			{
				this.Text = this.Text.Replace(string.Concat("@",user.UserName),string.Concat("@",user.Uid));
			}
			this.PostAsync((error) =>
			{
				this.IsBusy = false;
				if (callback != null)
					callback(error);
			});
		}

		protected abstract void PostAsync(Action<Error> callback);

		public void AddMention(InFollowing mentionUser)
		{
			if (mentionUser != null)
			{
				this.m_MentionUserList.Add(mentionUser);
				this.Text = this.Text + "@" + mentionUser.UserName + " ";
			}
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
