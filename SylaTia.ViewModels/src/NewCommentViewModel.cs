/*
 * Comment composer for one status. PostAsync sends the text as a comment on the stored status id,
 * and the constructor pre-fills an @mention of the given user when both the uid and the screen
 * name are non-empty.
 */
using System;

using SylaTia.Models;
using SylaTia.Services;

namespace SylaTia.ViewModels
{
	public class NewCommentViewModel : NewStatusViewModel
	{
		#region Fields
		private UInt64 m_StatusId;
		#endregion

		#region Constructors
		public NewCommentViewModel(UInt64 statusId, string uid, string screenName)
		{
			this.m_StatusId = statusId;
			if (!String.IsNullOrEmpty(uid) && !String.IsNullOrEmpty(screenName))
				this.AddMention(new InFollowing() { Uid = uid, UserName = screenName });
		}
		#endregion

		#region Methods
		protected override void PostAsync(Action<Error> callback)
		{
			DBSDataServices.Instance.GetTimelineServices().CreateComment(this.m_StatusId, this.Text,(error) =>
			{
				if (callback != null)
					callback(error);
			});
		}
		#endregion
	}
}
