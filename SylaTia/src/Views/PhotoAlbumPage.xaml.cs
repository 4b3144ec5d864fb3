/*
 * Shows a photo album, or opens straight on one photo, based on the type and albumorphotoid query
 * values. The Loaded handler builds a PhotoAlbumViewModel once, binds it and the busy indicator,
 * and builds the page's own application bar. The view model's Initialize callback later enables
 * the open-in-browser button and hands the album size to the photo detail view. Two application
 * bars take turns: the album list uses the page's bar, while the detail view brings its own.
 * ShowPhotoDetailPanel swaps the detail bar in, and viePhotoDetail_Close or the back key swaps it
 * back out. The orientation lock is kept in ApplicationConfiguration and applied on each load and
 * each toggle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Net.NetworkInformation;
using System.Windows.Threading;
using System.ComponentModel;
using SylaTia.Utils;
using System.Windows.Media;
using SylaTia.Controls;
using SylaTia.Services;
using SylaTia.ViewModels;
using Microsoft.Phone.Tasks;

namespace SylaTia.Views
{
    // 相片相册界面
    public partial class PhotoAlbumPage : PhoneApplicationPage
    {
        private PhotoAlbumViewModel m_ViewModel;

        private ApplicationBarIconButton m_AppOpenIEIconButton;
        private ApplicationBarMenuItem m_AppLockMenuItem;
        /// <summary>
        /// Created with the field so it exists before Loaded fills it. Closing the detail view
        /// always switches back to this bar.
        /// </summary>
        private ApplicationBar m_PhotoAlbumApplicationBar = new ApplicationBar();

        public PhotoAlbumPage()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(PhotoAlbumPage_Loaded);
            this.Unloaded += new RoutedEventHandler(PhotoAlbumPage_Unloaded);
            this.BackKeyPress += new EventHandler<CancelEventArgs>(PhotoAlbumPage_BackKeyPress);
        }

        private void PhotoAlbumPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Both query keys are required; without them the page navigates back.
            if (this.NavigationContext.QueryString.ContainsKey("type") && this.NavigationContext.QueryString.ContainsKey("albumorphotoid"))
            {
                // Built only on the first load, so coming back to the page neither adds the bar
                // items twice nor reloads the album.
                if (m_ViewModel == null)
                {
                    ulong albumOrPhotoId = 0;
                    // A missing or malformed id parses to 0, which is passed on unchanged.
                    ulong.TryParse(this.NavigationContext.QueryString["albumorphotoid"], out albumOrPhotoId);
                    string type = this.NavigationContext.QueryString["type"];

                    // The comparison ignores case, so "Photo" or "PHOTO" also start in photo mode.
                    // Any other text means album mode.
                    m_ViewModel = new PhotoAlbumViewModel(albumOrPhotoId, type.ToLower() == "photo" ? true : false);

                    this.DataContext = m_ViewModel;
                    var isBusyBinding = new Binding("IsBusy") { Source = m_ViewModel };
                    // Binds the busy indicator directly to the view model's IsBusy, so it shows
                    // while the view model reports loading.
                    this.ctlBusyIndicator.SetBinding(BusyIndicator.IsBusyProperty, isBusyBinding);

                    // 初始化页内底部菜单
                    m_PhotoAlbumApplicationBar.BackgroundColor = (System.Windows.Media.Color)Application.Current.Resources["CustomPhoneChromeColor"];
                    m_PhotoAlbumApplicationBar.ForegroundColor = (System.Windows.Media.Color)Application.Current.Resources["CustomPhoneForegroundColor"];
                    m_AppOpenIEIconButton = this.CreateApplicationBarIconButton(m_PhotoAlbumApplicationBar, "使用IE打开", "/icons/appbar.ie.rest.png", appbtnOpenIE_Click);
                    // The label offers the opposite of the current state. PortraitOrLandscape
                    // offers to lock; any other value offers to unlock.
                    m_AppLockMenuItem = this.CreateApplicationBarMenuItem(m_PhotoAlbumApplicationBar, ApplicationConfiguration.Instance.LockedOrientations == (SupportedPageOrientation.PortraitOrLandscape) ? "锁定屏幕方向" : "解锁屏幕方向", appMenuItemLock_Click);

                    this.m_AppOpenIEIconButton.IsEnabled = false; // 初始时，因为没有具体的相片URL，所以应该不能点击

                    // In photo mode the detail view and its bar appear right away. The page's bar
                    // only shows once that view is closed.
                    if (type.ToLower() == "photo")
                    {
                        ShowPhotoDetailPanel(albumOrPhotoId);
                    }
                    else
                    {
                        this.ApplicationBar = this.m_PhotoAlbumApplicationBar; // 将操工具条显示在界面
                    }

                    // Runs after loading, when the album's address and size are known. Until then
                    // the browser button stays disabled.
                    m_ViewModel.Initialize(delegate()
                        {
                            m_AppOpenIEIconButton.IsEnabled = true;
                            this.viePhotoDetail.SetAlbumSize(m_ViewModel.Album.Size);
                        });
                }
            }
            else
            {
                this.NavigationService.GoBack();
            }

            // Applied on every load, not only the first, so the saved lock holds each time the
            // page is shown.
            this.SupportedOrientations = ApplicationConfiguration.Instance.LockedOrientations;
        }

        private void PhotoAlbumPage_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        // 分享
        private void appbtnShared_Click(object sender, System.EventArgs e)
        {
        }

        // 使用IE打开预览
        private void appbtnOpenIE_Click(object sender, System.EventArgs e)
        {
            WebBrowserTask task = new WebBrowserTask();
            // Album is set by the time this runs, because the button is only enabled in the
            // Initialize callback.
            task.Uri = new Uri(m_ViewModel.Album.Alternate, UriKind.RelativeOrAbsolute);
            task.Show();
        }

        /// <summary>
        /// 锁定屏幕方向，或解锁屏幕方向
        /// </summary>
        public void appMenuItemLock_Click(object sender, System.EventArgs e)
        {
            // Any value other than PortraitOrLandscape counts as locked, so this branch unlocks.
            if (ApplicationConfiguration.Instance.LockedOrientations != SupportedPageOrientation.PortraitOrLandscape)
            {
                ApplicationConfiguration.Instance.LockedOrientations = SupportedPageOrientation.PortraitOrLandscape;
                this.m_AppLockMenuItem.Text = "锁定屏幕方向";
                // Keeps the detail view's own lock menu item text in step with this one.
                this.viePhotoDetail.UpdateApplicationBarLockMenuItemText();
            }
            else
            {
                // Locks to the current family: any landscape orientation gives Landscape, anything
                // else gives Portrait. For example, LandscapeLeft locks to Landscape.
                ApplicationConfiguration.Instance.LockedOrientations = this.Orientation == PageOrientation.Landscape || this.Orientation == PageOrientation.LandscapeLeft || this.Orientation == PageOrientation.LandscapeRight ? SupportedPageOrientation.Landscape : SupportedPageOrientation.Portrait;
                this.m_AppLockMenuItem.Text = "解锁屏幕方向";
                this.viePhotoDetail.UpdateApplicationBarLockMenuItemText();
            }

            this.SupportedOrientations = ApplicationConfiguration.Instance.LockedOrientations;
        }

        // OnBackKeyPress
        private void PhotoAlbumPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Back leaves the page only when the detail view is hidden. Otherwise it closes that
            // view and the album list stays.
            e.Cancel = true;

            if (this.viePhotoDetail.Visibility == System.Windows.Visibility.Collapsed)
            {
                e.Cancel = false;
            }
            else
            {
                this.viePhotoDetail_Close(null, null);
            }
        }

        // 加载更多
        private void btnMore_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            m_ViewModel.More();
            // Marks the tap handled so it does not bubble on to parent elements.
            e.Handled = true;
        }

        // 显示相册作者个人页面
        private void imgUserAvatar_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Album or its Author can still be null before loading ends, so the tap does nothing
            // until then.
            if (m_ViewModel != null && m_ViewModel.Album != null && m_ViewModel.Album.Author != null)
            {
                this.NavigationService.Navigate(PagesUriHelper.GetPeoplePage(m_ViewModel.Album.Author.Id));
            }
        }

        // 点击显示相片详细信息
        private void imgPhoto_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            PlaceHolderImage imgPhoto = (PlaceHolderImage)sender;
            // The tapped image's DataContext is its Photo item; a tap on anything else is ignored.
            SylaTia.Models.Photo photo = imgPhoto.DataContext as SylaTia.Models.Photo;
            if (photo != null)
            {
                ShowPhotoDetailPanel(photo.Id.TUlong);
            }
        }

        // 显示相片详细信息界面
        private void ShowPhotoDetailPanel(ulong photoId)
        {
            // The detail view supplies its own bar, which replaces the page's bar before the view
            // appears.
            this.ApplicationBar = viePhotoDetail.ApplicationBar;
            this.viePhotoDetail.Visibility = System.Windows.Visibility.Visible;
            this.viePhotoDetail.SetPhotoId(photoId);
        }

        // 关闭相片详细信息界面，回到相片列表界面
        private void viePhotoDetail_Close(object sender, RoutedEventArgs e)
        {
            this.ApplicationBar = this.m_PhotoAlbumApplicationBar;
            this.viePhotoDetail.Visibility = System.Windows.Visibility.Collapsed;
        }
    }
}
