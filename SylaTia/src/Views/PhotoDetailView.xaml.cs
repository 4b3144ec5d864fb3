/*
 * Shows one photo of an album inside a PhotoAlbumPage. Its ApplicationBar has buttons to step to
 * the previous or next photo, save the image to the device media library, and open the photo's
 * Alternate address in the browser. The view model and bar items are created on the first Loaded,
 * and SetPhotoId does nothing before that. Touch gestures pan and zoom the image through one
 * CompositeTransform, which is reset when a new image finishes downloading.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using SylaTia.ViewModels;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using SylaTia.Utils;
using System.Windows.Media.Imaging;
using System.IO.IsolatedStorage;
using System.IO;
using Microsoft.Xna.Framework.Media;

namespace SylaTia.Views
{
    public partial class PhotoDetailView : UserControl
    {
        PhotoDetailViewModel m_ViewModel;
        private PhotoAlbumPage m_ParentPage;

        private ApplicationBarIconButton m_AppPreviousIconButton;
        private ApplicationBarIconButton m_AppNextIconButton;
        private ApplicationBarIconButton m_AppSaveIconButton;
        private ApplicationBarMenuItem m_AppLockMenuItem;

        public event RoutedEventHandler Close;

        public ApplicationBar ApplicationBar { get; private set; }

        double m_InitialScale;
        CompositeTransform m_ImageDetailTransform;

        public PhotoDetailView()
        {
            InitializeComponent();
            Loaded += PhotoDetailView_Loaded;
            ApplicationBar = new ApplicationBar();
            ApplicationBar.BackgroundColor = (Color)Application.Current.Resources["CustomPhoneChromeColor"];
            ApplicationBar.ForegroundColor = (Color)Application.Current.Resources["CustomPhoneForegroundColor"];
            // The image control's RenderTransform must be a CompositeTransform; every gesture
            // handler writes through this reference.
            m_ImageDetailTransform = ctlImageDetail.RenderTransform as CompositeTransform;
        }

        void PhotoDetailView_Loaded(object sender, RoutedEventArgs e)
        {
            // The host page is read from the root frame's current content, so this view has to be
            // shown inside a PhotoAlbumPage for the bar-building calls below.
            m_ParentPage = (Application.Current as App).RootFrame.Content as PhotoAlbumPage;

            ctlImageDetail.IsShowProgressBar = true;
            if (m_ViewModel == null)
            {
                m_ViewModel = new PhotoDetailViewModel();
                DataContext = m_ViewModel;

                m_AppPreviousIconButton = m_ParentPage.CreateApplicationBarIconButton(
                ApplicationBar, "上一张", @"/icons/appbar.back.rest.png", appbtnPrevious_Click);

                m_AppNextIconButton = m_ParentPage.CreateApplicationBarIconButton(
                ApplicationBar, "下一张", @"/icons/appbar.next.rest.png", appbtnNext_Click);

                m_AppSaveIconButton = m_ParentPage.CreateApplicationBarIconButton(
                ApplicationBar, "保存", @"/icons/appbar.save.rest.png", appbtnSave_Click);
 
                m_ParentPage.CreateApplicationBarIconButton(
                ApplicationBar, "使用IE打开", @"/icons/appbar.ie.rest.png", appbtnOpenIE_Click);

                m_AppLockMenuItem = m_ParentPage.CreateApplicationBarMenuItem(
                 ApplicationBar, "锁定屏幕方向", m_ParentPage.appMenuItemLock_Click);
                UpdateApplicationBarLockMenuItemText();

                // The step and save buttons start disabled until the first photo's callback in
                // SetPhotoId enables them.
                m_AppSaveIconButton.IsEnabled = false;
                m_AppPreviousIconButton.IsEnabled = false;
                m_AppNextIconButton.IsEnabled = false;
            }
        }

        public void UpdateApplicationBarLockMenuItemText()
        {
            // The menu text offers to lock when both orientations are allowed and offers to unlock
            // otherwise.
            m_AppLockMenuItem.Text = (Services.ApplicationConfiguration.Instance.LockedOrientations
                == SupportedPageOrientation.PortraitOrLandscape) ?
                "锁定屏幕方向" : "解锁屏幕方向";
        }

        public void SetPhotoId(ulong photoId)
        {
            if (m_ViewModel != null)
            {
                // The callback runs after the model has taken the new id, and a null CurrentPhoto
                // leaves the buttons unchanged. An id of 0 marks no neighbour: on the first photo,
                // PreviousPhotoId is 0 and Previous is disabled.
                m_ViewModel.SetPhotoId(photoId, () =>
                {
                    if (m_ViewModel.CurrentPhoto != null)
                    {
                        m_AppPreviousIconButton.IsEnabled =
                            (m_ViewModel.CurrentPhoto.PreviousPhotoId == 0) ? false : true;
                        m_AppNextIconButton.IsEnabled =
                            (m_ViewModel.CurrentPhoto.NextPhotoId == 0) ? false : true;
                        m_AppSaveIconButton.IsEnabled = true;
                    }
                });
            }
        }

        /// <summary>
        /// 设置相册里图片数量
        /// </summary>
        /// <param name="size"></param>
        public void SetAlbumSize(int size)
        {
            txbAlbumSize.Text = size.ToString();
        }

        private void appbtnPrevious_Click(object sender, EventArgs e)
        {
            // Previous and next pass the current photo's neighbour id back through SetPhotoId, so
            // the buttons are recomputed for the new photo.
            SetPhotoId(m_ViewModel.CurrentPhoto.PreviousPhotoId);
        }

        private void appbtnNext_Click(object sender, EventArgs e)
        {
            SetPhotoId(m_ViewModel.CurrentPhoto.NextPhotoId);
        }

        private void appbtnSave_Click(object sender, EventArgs e)
        {
            if (ctlImageDetail.ImageSource != null)
            {
                m_AppSaveIconButton.IsEnabled = false;
                WriteableBitmap wb = new WriteableBitmap(ctlImageDetail.ImageSource as BitmapSource);
                using (MemoryStream stream = new MemoryStream())
                {
                    // Encodes the shown bitmap as JPEG at quality 100 with orientation 0. The
                    // stream is then rewound so SavePicture reads it from the start.
                    wb.SaveJpeg(stream, wb.PixelWidth, wb.PixelHeight, 0, 100);
                    stream.Seek(0, SeekOrigin.Begin);
                    // Saves the image to the Saved Pictures album in jpeg format
                    MediaLibrary library = new MediaLibrary();
                    // The name joins a prefix, the 14-digit local time and the extension after the
                    // source URL's last dot. For example, a source ending "b.png" gives "SylaTia"
                    // plus the timestamp plus ".png".
                    string picName = "SylaTia" + DateTime.Now.ToString("yyyyMMddHHmmss") + ctlImageDetail.ImageSrc.Substring(ctlImageDetail.ImageSrc.LastIndexOf(".")); 
                    library.SavePicture(picName, stream);
                    library.Dispose();
                    MessageBox.Show("照片已经保存到你的相册");
                }
                m_AppSaveIconButton.IsEnabled = true;
            }
        }

        private void appbtnOpenIE_Click(object sender, EventArgs e)
        {
            var webBrowserTask = new Microsoft.Phone.Tasks.WebBrowserTask
            {
                Uri = new Uri(m_ViewModel.CurrentPhoto.Alternate, UriKind.RelativeOrAbsolute)
            };
            webBrowserTask.Show();
        }

        /// <summary>
        /// A single tap re-centres the image without changing zoom, and a double tap restores scale
        /// 1 without moving it. Holding resets translation, scale and rotation together.
        /// </summary>
        private void OnTap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            m_ImageDetailTransform.TranslateX = m_ImageDetailTransform.TranslateY = 0;
        }

        private void OnDoubleTap(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            m_ImageDetailTransform.ScaleX = m_ImageDetailTransform.ScaleY = 1;
        }

        private void OnHold(object sender, Microsoft.Phone.Controls.GestureEventArgs e)
        {
            ResetTransforms();
        }

        private void OnDragStarted(object sender, DragStartedGestureEventArgs e)
        {
        }

        private void OnDragDelta(object sender, DragDeltaGestureEventArgs e)
        {
            m_ImageDetailTransform.TranslateX += e.HorizontalChange;
            m_ImageDetailTransform.TranslateY += e.VerticalChange;
        }

        private void OnDragCompleted(object sender, DragCompletedGestureEventArgs e)
        {
        }

        private void OnPinchStarted(object sender, PinchStartedGestureEventArgs e)
        {
            // The scale at pinch start is the base that DistanceRatio multiplies, so zoom follows
            // the fingers relative to where the pinch began.
            m_InitialScale = m_ImageDetailTransform.ScaleX;
        }

        private void OnPinchDelta(object sender, PinchGestureEventArgs e)
        {
            var scale = m_InitialScale * e.DistanceRatio;
            // Steps that would leave the 0.5–2 range are dropped, not clamped. For example, base
            // 1.5 with ratio 1.5 gives 2.25, so the scale stays at its last in-range value.
            if (scale > 2 || scale < 0.5)
            {
                return;
            }
            m_ImageDetailTransform.ScaleX = m_ImageDetailTransform.ScaleY = scale;
        }

        private void OnPinchCompleted(object sender, PinchGestureEventArgs e)
        {
            // If the scaled image fits inside the layout root in both dimensions, the scale snaps
            // back to 1. For example, a 400×300 image at 0.8 in a 480×800 root is 320×240 and is
            // restored to 1.
            if (ctlImageDetail.ActualWidth * m_ImageDetailTransform.ScaleX < LayoutRoot.ActualWidth &
                ctlImageDetail.ActualHeight * m_ImageDetailTransform.ScaleY < LayoutRoot.ActualHeight)
            {
                m_ImageDetailTransform.ScaleX =
                    m_ImageDetailTransform.ScaleY = 1;
            }
        }     

        private void OnFlick(object sender, FlickGestureEventArgs e)
        {
        }

        private void ResetTransforms()
        {
            m_ImageDetailTransform.TranslateX =
            m_ImageDetailTransform.TranslateY = 0;
            m_ImageDetailTransform.ScaleX =
            m_ImageDetailTransform.ScaleY = 1;
            m_ImageDetailTransform.Rotation = 0;
        }

        private void btnViewAlbum_Click(object sender, RoutedEventArgs e)
        {
            if (Close != null)
            {
                // Close is raised with null sender and null arguments, so its handlers must not
                // rely on either.
                Close(null, null);
            }
        }

        private void ctlImageDetail_ImageDownloaded(object sender, EventArgs e)
        {
            // Each newly downloaded image starts unpanned, unzoomed and unrotated.
            ResetTransforms();
        }
    }
}
