/*
 * Single-photo page state. SetPhotoId records the id and loads that photo through its own
 * PhotoServices instance; on success it sets CurrentPhoto and then runs the caller's callback.
 * When the lookup returns no photo, a fixed message box is shown and the callback is not called.
 */
using System;
using System.ComponentModel;

using SylaTia.Models;
using SylaTia.Services;
using SylaTia.Utils;
using System.Windows;

namespace SylaTia.ViewModels
{
	public class PhotoDetailViewModel : INotifyPropertyChanged
	{
		#region Fields
		private Photo m_CurrentPhoto;
		private PhotoServices m_Services;
		private bool m_IsBusy;
		#endregion

		#region Properties
		/// <summary>
		/// CurrentPhoto
		/// </summary>
		public Photo CurrentPhoto
		{
			get { return m_CurrentPhoto; }
			set { m_CurrentPhoto = value; OnPropertyChanged("CurrentPhoto"); }
		}

		/// <summary>
		/// IsBusy
		/// </summary>
		public bool IsBusy
		{
			get { return m_IsBusy; }
			set { m_IsBusy = value; OnPropertyChanged("IsBusy"); }
		}


		/// <summary>
		/// PhotoId
		/// </summary>
		public UInt64 PhotoId
		{
			get;
			private set;
		}
		#endregion

		#region Constructors
		public PhotoDetailViewModel()
		{
			this.m_Services = new PhotoServices();
		}
		#endregion

		#region Methods
		public void SetPhotoId(UInt64 photoId, Action callback)
		{
			this.PhotoId = photoId;
			this.IsBusy = true;
			this.m_Services.LoadPhoto(photoId, (photo, errorMessage) =>
			{
				// IsBusy is cleared before the result is checked so the busy indicator stops in
				// both outcomes. PhotoId is set before the load, so it holds the requested id even
				// when loading fails.
				this.IsBusy = false;
				if(photo != null)
				{
					this.CurrentPhoto = photo;
					if (callback != null)
						callback();
				}
				else
					MessageBox.Show("这个相册的属性设为“仅自己可见”或者相册已被删除。抱歉你无法访问。");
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
