/*
 * New-status composer that posts the text through the timeline service, together with the
 * attachment stream when one is set.
 */
using System;
using System.IO;

using SylaTia.Models;
using SylaTia.Services;

namespace SylaTia.ViewModels
{
	public class NewSayingViewModel : NewStatusViewModel
	{
		#region Properties
		public Stream AttachmentFileStream { get; set; }
		#endregion

		#region Constructors
		public NewSayingViewModel()
		{
		}
		#endregion

		#region Methods
		protected override void PostAsync(Action<Error> callback)
		{
			// A null stream selects the text-only overload. In both cases the error is handed to
			// the caller's callback when that callback is not null.
			if (this.AttachmentFileStream != null)
				DBSDataServices.Instance.GetTimelineServices().Create(this.Text, this.AttachmentFileStream,(error) =>
				{
					if (callback != null)
						callback(error);
				});
			else
				DBSDataServices.Instance.GetTimelineServices().Create(this.Text, (error) =>
				{
					if (callback != null)
						callback(error);
				});
		}
		#endregion
	}
}
