/*
 * Album page state that can start from either an album id or a single photo id. With a photo id,
 * the album id stays 0 and Initialize first loads that photo to learn its album. LoadAlbum then
 * fetches the album, shows the header, runs the caller's callback and loads the first page of
 * photos, which More extends from the current count. A failed lookup shows a fixed message box
 * instead of invoking the callback.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;

using SylaTia.Models;
using SylaTia.Services;
using SylaTia.Utils;

namespace SylaTia.ViewModels
{
	public class PhotoAlbumViewModel : INotifyPropertyChanged
	{
		#region Fields
		private UInt64 m_AlbumId;
		private PhotoServices m_Services;
		private Album m_Album;
		private ObservableCollection<Photo> m_Photos;
		/// <summary>
		/// Stays collapsed until a page has loaded and shows that fewer photos are held than the
		/// album's size.
		/// </summary>
		private Visibility m_IsMoreButtonVisible = Visibility.Collapsed;
		private Visibility m_IsHeaderVisible = Visibility.Collapsed;
		private bool m_IsBusy;
		private UInt64 m_CurrentPhotoId;
		private Visibility m_PhotoDetailVisibility;
		#endregion

		#region Properties
		/// <summary>
		/// Album
		/// </summary>
		public Album Album
		{
			get { return this.m_Album; }
			set { this.m_Album = value; OnPropertyChanged("Album"); }
		}

		/// <summary>
		/// Photos
		/// </summary>
		public ObservableCollection<Photo> Photos
		{
			get { return this.m_Photos; }
			set { this.m_Photos = value; OnPropertyChanged("Photos"); }
		}

		/// <summary>
		/// IsMoreButtonVisible
		/// </summary>
		public Visibility IsMoreButtonVisible
		{
			get { return m_IsMoreButtonVisible; }
			set { m_IsMoreButtonVisible = value; OnPropertyChanged("IsMoreButtonVisible"); }
		}

		/// <summary>
		/// IsHeaderVisible
		/// </summary>
		public Visibility IsHeaderVisible
		{
			get { return m_IsHeaderVisible; }
			set { m_IsHeaderVisible = value; OnPropertyChanged("IsHeaderVisible"); }
		}

		/// <summary>
		/// IsBusy
		/// </summary>
		public bool IsBusy
		{
			get { return this.m_IsBusy; }
			set { this.m_IsBusy = value; OnPropertyChanged("IsBusy"); }
		}

		/// <summary>
		/// CurrentPhotoId
		/// </summary>
		public UInt64 CurrentPhotoId
		{
			get { return this.m_CurrentPhotoId; }
			set { this.m_CurrentPhotoId = value; OnPropertyChanged("CurrentPhotoId"); }
		}

		public Visibility PhotoDetailVisibility
		{
			get { return this.m_PhotoDetailVisibility; }
			set { this.m_PhotoDetailVisibility = value; OnPropertyChanged("PhotoDetailVisibility"); }
		}
		#endregion

		#region Constructors
		public PhotoAlbumViewModel(UInt64 albumId)
			: this(albumId, false)
		{
		}

		public PhotoAlbumViewModel(UInt64 id, bool isPhotoId)
		{
			// An album id of 0 marks photo-id mode, and Initialize tests for it to choose the
			// photo lookup.
			this.m_AlbumId = 0;
			if (!isPhotoId)
			{
				this.m_AlbumId = id;
				this.PhotoDetailVisibility = Visibility.Collapsed;
			}
			else
			{
				this.PhotoDetailVisibility = Visibility.Visible;
				this.CurrentPhotoId = id;
			}
			// Photos starts empty and pages are appended to it, so More can use its count as the
			// next start index.
			this.m_Photos = new ObservableCollection<Photo>();
			this.m_Services = new PhotoServices();
		}
		#endregion

		#region Methods
		public void Initialize(Action callback)
		{
			if(this.m_AlbumId == 0)
			{
				this.IsBusy = true;
				// IsBusy is cleared before the result is checked so the busy indicator stops on
				// failure too. On success, LoadAlbum sets it again.
				this.m_Services.LoadPhoto(this.CurrentPhotoId, (photo, errorMessage) =>
				{
					this.IsBusy = false;
					if(photo != null)
					{
						this.m_AlbumId = photo.AlbumId;
						this.LoadAlbum(callback);
					}
					else
						MessageBox.Show("这个相册的属性设为“仅自己可见”或者相册已被删除。抱歉你无法访问。");
				});
			}
			else
				this.LoadAlbum(callback);
		}

		private void LoadAlbum(Action callback)
		{
			this.IsBusy = true;
			this.m_Services.LoadAlbum(this.m_AlbumId, (album, errorMessage) =>
			{
				this.IsBusy = false;
				if(album != null)
				{
					this.Album = album;
					this.IsHeaderVisible = Visibility.Visible;
					// The callback runs once the album is known and before its photos arrive, so
					// callers can rely on Album but not on Photos.
					if (callback != null)
						callback();
					this.LoadPhotoByStartIndex(0);
				}
				else
					MessageBox.Show("这个相册的属性设为“仅自己可见”或者相册已被删除。抱歉你无法访问。");
			});
		}

		public void More()
		{
			this.LoadPhotoByStartIndex(this.Photos.Count);
		}

		private void LoadPhotoByStartIndex(int startIndex)
		{
			this.IsBusy = true;
			this.m_Services.LoadAlbumPhotos(this.m_AlbumId, startIndex, (albumPhoto) =>
			{
				if (albumPhoto != null)
				{
					foreach (Photo photo in albumPhoto.Entry)
						this.Photos.Add(photo);
					// More stays available while fewer photos are held than Album.Size. With a
					// size of 50 and 20 held, it is visible and the next More starts at index 20.
					// A null page leaves it unchanged.
					this.IsMoreButtonVisible = this.Photos.Count < this.Album.Size ? Visibility.Visible : Visibility.Collapsed;
				}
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
