/*
 * Drives a profile page with three pivot items: the user's own timeline, the people they follow,
 * and the people following them. Each item is bound to its own view model, all keyed by the uid
 * read from the navigation query. The page relays the view models' property changes to a single
 * app bar follow button and starts each view model's data load only when its pivot item first
 * loads. Taps on list entries open links, photos, other profiles or a context menu. A menu action
 * can crop and save a user's avatar, then create or remove a start screen tile for that user.
 */
using System;
using System.Linq;
using Microsoft.Phone.Controls;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using SylaTia.ViewModels;
using SylaTia.Utils;
using SylaTia.Models;
using SylaTia.Services;
using System.Diagnostics;
using SylaTia.Views;
using Microsoft.Phone.Shell;
using System.Net;
using System.IO;
using System.Windows.Media.Imaging;
using System.IO.IsolatedStorage;
using GestureEventArgs = System.Windows.Input.GestureEventArgs;
using Uri = System.Uri;

namespace SylaTia
{
    public partial class PeoplePage : PhoneApplicationPage
    {
        /// <summary>
        /// Created only when the page shows someone other than the signed-in user, so every handler
        /// that touches it checks for null first.
        /// </summary>
        private ApplicationBarIconButton m_FollowingAppButton;
        private UserViewModel m_UserViewModel;
        private FollowingViewModel m_FollowingViewModel;
        private FollowerViewModel m_FollowerViewModel;
        /// <summary>
        /// The three handlers are built once in the constructor, so Loaded and Unloaded add and
        /// remove the same delegate instances.
        /// </summary>
        private PropertyChangedEventHandler m_UserViewModel_PropertyChangedEventHandler;
        private PropertyChangedEventHandler m_FollowingViewModel_PropertyChangedEventHandler;
        private PropertyChangedEventHandler m_FollowerViewModel_PropertyChangedEventHandler;

        //<summary>
        //判定ViewModel是否已经初始化数据
        //注:Page_Loaded基本上只执行一次, 但可能会出现异常导致多次加载数据, 该变量就是做此判定
        //</summary>
        private bool m_IsLoaded;
        /// <summary>
        /// Header text of the pivot item that loaded last. The follow checkbox uses it to pick
        /// which list's view model handles a follow or unfollow.
        /// </summary>
        private string pvtItemHeader;
        /// <summary>
        /// Stays 0 when the query has no uid or the value does not parse. 0 is treated as the
        /// signed-in user, and no follow button is built.
        /// </summary>
        private ulong uid;

        public PeoplePage()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(PeoplePage_Loaded);
            this.Unloaded += new RoutedEventHandler(PeoplePage_Unloaded);
            m_UserViewModel_PropertyChangedEventHandler = new PropertyChangedEventHandler(UserViewModel_PropertyChanged);
            m_FollowingViewModel_PropertyChangedEventHandler = new PropertyChangedEventHandler(FollowingViewModel_PropertyChanged);
            m_FollowerViewModel_PropertyChangedEventHandler = new PropertyChangedEventHandler(FollowerViewModel_PropertyChanged);
        }

        void PeoplePage_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again, for example after navigating back to this page, so the view
            // models and app bar are set up only on the first pass.
            if (!m_IsLoaded)
            {
                //Get UID from url
                uid = 0;
                if (NavigationContext.QueryString.ContainsKey("uid"))
                {
                    // TryParse writes 0 into uid on failure, so a malformed uid acts like a
                    // missing one.
                    UInt64.TryParse(NavigationContext.QueryString["uid"], out uid);
                }

                m_UserViewModel = new UserViewModel(uid);
                m_FollowingViewModel = new FollowingViewModel(uid);
                m_FollowerViewModel = new FollowerViewModel(uid);

                pivotItemUser.DataContext = m_UserViewModel;
                pivotItemFollowing.DataContext = m_FollowingViewModel;
                pivotItemFollower.DataContext = m_FollowerViewModel;

                //Only Process Other User to create ApplictionBarButton
                if (uid != 0 && uid != DBSDataServices.Instance.CurrentUserId)
                {
                    // A fresh app bar is made only for another user's profile. The colours come
                    // from app resources.
                    ApplicationBar = new ApplicationBar();
                    ApplicationBar.BackgroundColor = (Color)App.Current.Resources["CustomPhoneChromeColor"];
                    ApplicationBar.ForegroundColor = (Color)App.Current.Resources["CustomPhoneForegroundColor"];
                    if (m_FollowingAppButton == null)
                    {
                        // The first caption comes from the view model's AppBtnText. Tapping the
                        // button runs appbtnFollowing_Click.
                        m_FollowingAppButton = this.CreateApplicationBarIconButton(m_UserViewModel.AppBtnText, "/icons/appbar.add.rest.png", appbtnFollowing_Click);
                    }
                }

                m_IsLoaded = true;
            }

            // Subscribing on every Loaded and unsubscribing on every Unloaded keeps exactly one
            // subscription per view model while the page is shown.
            m_UserViewModel.PropertyChanged += m_UserViewModel_PropertyChangedEventHandler;
            m_FollowingViewModel.PropertyChanged += m_FollowingViewModel_PropertyChangedEventHandler;
            m_FollowerViewModel.PropertyChanged += m_FollowerViewModel_PropertyChangedEventHandler;
        }


        void PeoplePage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaching here stops the view models from updating this page's controls while it is
            // off screen.
            m_UserViewModel.PropertyChanged -= m_UserViewModel_PropertyChangedEventHandler;
            m_FollowingViewModel.PropertyChanged -= m_FollowingViewModel_PropertyChangedEventHandler;
            m_FollowerViewModel.PropertyChanged -= m_FollowerViewModel_PropertyChangedEventHandler;
        }

        //<summary>
        //UserViewModel的属性更改的委托, 实现与ViewModel的对应属性绑定
        //</summary>
        void UserViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Keeps the caption and icon in step with the view model. The add icon is used only
            // when the text equals "关注"; any other text gets the minus icon.
            if (e.PropertyName == "AppBtnText" && m_FollowingAppButton != null)
            {
                m_FollowingAppButton.Text = m_UserViewModel.AppBtnText;
                m_FollowingAppButton.IconUri = m_UserViewModel.AppBtnText == "关注" ? new Uri("/icons/appbar.add.rest.png", UriKind.Relative)
                    : new Uri("/icons/appbar.minus.rest.png", UriKind.Relative);
            }
            else if (e.PropertyName == "IsBusy" && m_FollowingAppButton != null)
            {
                // The button stays disabled while the user is busy loading, and also while no User
                // has been loaded yet.
                m_FollowingAppButton.IsEnabled = !m_UserViewModel.IsBusy;
                if (m_UserViewModel.User == null) { m_FollowingAppButton.IsEnabled = false; }
            }
            else if (e.PropertyName == "User")
            {
                // Assumes User is non-null whenever a "User" change is raised.
                pvtPeople.Title = "豆瓣说 - " + m_UserViewModel.User.ScreenName;
            }
        }

        //<summary>
        //FollowingViewModel的属性更改的委托, 实现与ViewModel的对应属性绑定
        //</summary>
        void FollowingViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Busy state of the following list also disables the app bar button, so it can't be
            // tapped while that list is loading.
            if (e.PropertyName == "IsBusy" && m_FollowingAppButton != null)
            {
                m_FollowingAppButton.IsEnabled = !m_FollowingViewModel.IsBusy;
            }
        }

        //<summary>
        //FollowerViewModel的属性更改的委托, 实现与ViewModel的对应属性绑定
        //</summary>
        void FollowerViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsBusy" && m_FollowingAppButton != null)
            {
                // Shares the same button as the other two view models, so whichever one raised
                // IsBusy last decides whether it is enabled.
                m_FollowingAppButton.IsEnabled = !m_FollowerViewModel.IsBusy;
            }
        }

        //<summary>
        //超链接按钮的委托
        //</summary>
        private void HyperlinkButton_Tap(object sender, GestureEventArgs e)
        {
            HyperlinkButton hylbutton = (HyperlinkButton)sender;
            // The button's Tag carries the target address, which is opened in the in-app browser
            // page.
            NavigationService.Navigate(PagesUriHelper.GetWebBrowserPage(hylbutton.Tag.ToString()));
            // Marked handled so the tap does not also reach the enclosing list item and open the
            // timeline detail.
            e.Handled = true;
        }

        //<summary>
        //内嵌图片超链接按钮的委托
        //</summary>
        private void PhotoHyperlinkButton_Tap(object sender, GestureEventArgs e)
        {
            HyperlinkButton hylbutton = (HyperlinkButton)sender;
            TimelineItem item = (TimelineItem)hylbutton.DataContext;

            if (item.Category != null && item.Category.ToLower() == "photo")
            {
                string expandedHref = item.Attachments[0].ExpandedHref;
                // Searching from Length - 2 skips a trailing slash. For "a/b/123/" (length 8),
                // LastIndexOf("/", 6) is 3, so lastIndex is 4 and the Substring takes 8 - 4 - 1 =
                // 3 characters, giving "123".
                int lastIndex = expandedHref.LastIndexOf("/", expandedHref.Length - 2) + 1;
                string albumOrPhotoId = item.Attachments[0].ExpandedHref.Substring(lastIndex, expandedHref.Length - lastIndex - 1);
                string albumOrPhoto = "album";
                // The kind defaults to album. It becomes photo only when "/photos/photo/" appears
                // after position 0 of the expanded address.
                if (expandedHref.IndexOf("/photos/photo/") > 0)
                {
                    albumOrPhoto = "photo";
                }
                NavigationService.Navigate(PagesUriHelper.GetPhotoAlbumPage(albumOrPhoto, albumOrPhotoId));
            }
            else
            {
                // Non-photo attachments open their Href in the browser page instead.
                NavigationService.Navigate(PagesUriHelper.GetWebBrowserPage(item.Attachments[0].Href));
            }

            e.Handled = true;
        }

        //<summary>
        //Follow/Unfollow的委托
        //</summary>
        private void chkAddOrRemoveFollowing_Tap(object sender, GestureEventArgs e)
        {
            CheckBox chkbox = (CheckBox)sender;
            User user = chkbox.DataContext as User;

            // By the time Tap fires, IsChecked already holds the new state: checked means follow
            // and unchecked means unfollow.
            if (chkbox.IsChecked == true)
            {
                if (user == null)
                { }
                else if (pvtItemHeader == "关注")
                {
                    m_FollowingViewModel.AddFollowing(user);
                }
                else
                {
                    m_FollowerViewModel.AddFollowing(user);
                }
            }
            else
            {
                if (user == null)
                { }
                else if (pvtItemHeader == "关注")
                {
                    m_FollowingViewModel.RemoveFollowing(user);
                }
                else
                {
                    m_FollowerViewModel.RemoveFollowing(user);
                }
            }
        }

        //<summary>
        //<用户主页
        //加载更多广播条目
        //</summary>
        private void btnMoreTimeline_Tap(object sender, GestureEventArgs e)
        {
            Button btn = (Button)sender;
            // The caption changes to "加载中" at once. The button's later caption is left to the view
            // model and its bindings.
            btn.Content = "加载中";
            e.Handled = true;
            m_UserViewModel.MoreTimeline();
        }

        //<summary>
        //<关注列表界面
        //加载更多关注条目
        //</summary>
        private void btnMoreFollowing_Tap(object sender, GestureEventArgs e)
        {
            Button btn = (Button)sender;
            btn.Content = "加载中";
            e.Handled = true;
            m_FollowingViewModel.MoreFollowing();
        }

        //<summary>
        //<关注列表界面
        //加载更多被关注条目
        //</summary>
        private void btnMoreFollower_Tap(object sender, GestureEventArgs e)
        {
            Button btn = (Button)sender;
            btn.Content = "加载中";
            e.Handled = true;
            m_FollowerViewModel.MoreFollower();
        }

        //<summary>
        //Follow对方/Unfollow的委托
        //</summary>
        private void appbtnFollowing_Click(object sender, EventArgs e)
        {
            User user = m_UserViewModel.User;

            // The caption is read to decide the action. The caption and icon are then flipped
            // straight away, without waiting for the view model's AppBtnText to change.
            m_FollowingAppButton.IsEnabled = false;
            if (m_FollowingAppButton.Text == "关注")
            {
                m_UserViewModel.AddFollowing(user);
                m_FollowingAppButton.Text = "取消关注";
                m_FollowingAppButton.IconUri = new Uri("/icons/appbar.minus.rest.png", UriKind.Relative);
            }
            else
            {
                m_UserViewModel.RemoveFollowing(user);
                m_FollowingAppButton.Text = "关注";
                m_FollowingAppButton.IconUri = new Uri("/icons/appbar.add.rest.png", UriKind.Relative);
            }
            m_FollowingAppButton.IsEnabled = true;
        }

        //<summary>
        //listboxItem点击事件触发contextmenu的逻辑
        //<param name="sender">Should Come from Resouce: nameItemTemplate </param>
        //</summary>
        private void spFollower_Tap(object sender, GestureEventArgs e)
        {
            // Index 1 is the following list and index 2 the follower list. A busy list opens no
            // menu, so its entries can't be acted on mid-load.
            if (pvtPeople.SelectedIndex == 1 && m_FollowingViewModel.IsBusy)
            {
                return;
            }

            if (pvtPeople.SelectedIndex == 2 && m_FollowerViewModel.IsBusy)
            {
                return;
            }

            DependencyObject listBoxItem = sender as DependencyObject;
            if (listBoxItem != null)
            {
                // The menu comes from the Toolkit ContextMenuService attached to the tapped
                // template element. It opens only if one is attached and it is not already open.
                ContextMenu contextMenu = ContextMenuService.GetContextMenu(listBoxItem);
                if (contextMenu != null)
                {
                    if (!contextMenu.IsOpen)
                    {
                        contextMenu.IsOpen = true;
                    }
                }
            }
        }

        //<summary>
        //contextmenu点击打开用户主页的委托
        //</summary>
        private void mnuUserDetail_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = (MenuItem)sender;
            User user = menuItem.DataContext as User;

            if (user != null)
            {
                // Opens a new instance of this page for the chosen user, with its own uid and view
                // models.
                NavigationService.Navigate(PagesUriHelper.GetPeoplePage(user.Id));
            }
        }

        //<summary>
        //contextmenu点击打开跳转用户栏动态的委托
        //</summary>
        private void mnuFollowFixOnStartMenu_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = (MenuItem)sender;
            User userToAdd = menuItem.DataContext as User;

            BitmapImage bitmapImageAvatar = new BitmapImage();

            WebClient client = new WebClient();
            // The avatar is downloaded with a WebClient. All tile work happens in the completion
            // callback.
            client.OpenReadAsync(new Uri(userToAdd.LargeAvatar, UriKind.Absolute));
            client.OpenReadCompleted += (o, args) =>
            {
                try
                {
                    // When the download reports an error, nothing is saved and no tile is created
                    // or removed.
                    if (args.Error == null)
                    {
                        bitmapImageAvatar.SetSource(args.Result);
                        Image newImage = new Image()
                        {
                            Source = bitmapImageAvatar
                        };

                        //Have to set CreateOptions to BitmapCreateOptions.None
                        //If not the WriteableBitmap # would be wrong after redirect
                        bitmapImageAvatar.CreateOptions = BitmapCreateOptions.None;

                        // Centre crop to a 173×173 square. For a 200×300 avatar the shorter edge
                        // is 200, the Y shift is -(300-200)/2 = -50 and the scale is 173/200 =
                        // 0.865. Integer division drops a half pixel when the difference is odd.
                        int minEdgeOfNewImage = bitmapImageAvatar.PixelHeight > bitmapImageAvatar.PixelWidth ? bitmapImageAvatar.PixelWidth : bitmapImageAvatar.PixelHeight;
                        WriteableBitmap wBitmap = new WriteableBitmap(173, 173);
                        TranslateTransform tt = new TranslateTransform();
                        if (bitmapImageAvatar.PixelHeight > bitmapImageAvatar.PixelWidth)
                        {
                            tt.Y = -(bitmapImageAvatar.PixelHeight - bitmapImageAvatar.PixelWidth) / 2;
                        }
                        else if (bitmapImageAvatar.PixelHeight < bitmapImageAvatar.PixelWidth)
                        {
                            tt.X = -(bitmapImageAvatar.PixelWidth - bitmapImageAvatar.PixelHeight) / 2;
                        }

                        ScaleTransform st = new ScaleTransform();
                        st.ScaleX = 173f / minEdgeOfNewImage;
                        st.ScaleY = 173f / minEdgeOfNewImage;

                        TransformGroup tg = new TransformGroup();
                        // The TransformGroup applies its children in order: the translate runs
                        // first on unscaled pixels, then the scale. Swapping them would shift by
                        // the wrong amount.
                        tg.Children.Add(tt);
                        tg.Children.Add(st);

                        wBitmap.Render(newImage, tg);
                        // Invalidate is needed for the pixels drawn by Render to show up in the
                        // WriteableBitmap before it is saved.
                        wBitmap.Invalidate();

                        // Start screen tiles can load local background images only from
                        // Shared/ShellContent in isolated storage, so the folder is created on
                        // first use.
                        const string folderPath = "/Shared/ShellContent";
                        string filePathFormat = folderPath + "/{0}.jpg";

                        // One file per user id. FileMode.Create overwrites an earlier avatar for
                        // the same user.
                        string filePath = string.Format(filePathFormat, userToAdd.Id);

                        using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            if (!iso.DirectoryExists(folderPath))
                            {
                                iso.CreateDirectory(folderPath);
                            }

                            using (var stream = new IsolatedStorageFileStream(filePath, FileMode.Create, FileAccess.Write, iso))
                            {
                                // Saved as a 173×173 JPEG at quality 100, matching the size of the
                                // bitmap.
                                wBitmap.SaveJpeg(stream, 173, 173, 0, 100);
                            }
                        }
                        string fileUri = "isostore:" + filePath;

                        // Tiles are matched by this query fragment at the end of their uri, so the
                        // same user is never pinned twice and a longer id holding this one is not taken.
                        string param = "Page=People&uid=" + userToAdd.Id.ToString();
                        var selectedTile = ShellTile.ActiveTiles.FirstOrDefault(
                                    x => x.NavigationUri.ToString().EndsWith(param));
                        // The menu works as a toggle. It pins a new tile when none matches and
                        // deletes the existing tile otherwise. The avatar file is written in both
                        // cases.
                        if (selectedTile == null)
                        {
                            StandardTileData tileData = new StandardTileData
                            {
                                BackgroundImage = new Uri(fileUri, UriKind.Absolute),
                                Title = userToAdd.ScreenName,
                                BackTitle = "豆瓣说",
                                BackBackgroundImage = new Uri("Background.png", UriKind.Relative)
                            };

                            // The tile's uri carries uid, which PeoplePage_Loaded reads back when
                            // the app is launched from the tile.
                            ShellTile.Create(new Uri("/Views/PeoplePage.xaml?" + param, UriKind.Relative), tileData);
                        }
                        else
                        {
                            selectedTile.Delete();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while decoding, rendering, saving or pinning is shown to the
                    // user as its message text.
                    MessageBox.Show(ex.Message);
                }
            };
        }

        //<summary>
        //点击监听广播列表中某一个item，跳转至其详细
        //<param name="sender">Should Come from Resouce: timelineItemTemplate</param>
        //</summary>
        private void TimelineItem_Tap(object sender, GestureEventArgs e)
        {
            ListBoxItem listBoxItem = sender as ListBoxItem;
            TimelineItem item = listBoxItem.DataContext as TimelineItem;

            // Opens the detail page by item id, passing an empty string as the first argument.
            NavigationService.Navigate(PagesUriHelper.GetTimelineDetailPage("", item.Id));
        }

        //<summary>
        //点击监听广播列表中Avater，跳转至其用户详细页面
        //<param name="sender">Should Come from Resouce: timelineItemTemplate</param>
        //</summary>
        private void imgUserAvatar_Tap(object sender, GestureEventArgs e)
        {
            var image = (Controls.UserAvatarImage)sender;
            var item = (TimelineItem)image.DataContext;
            // Marked handled so the enclosing item's TimelineItem_Tap does not also navigate to
            // the detail page.
            e.Handled = true;

            // Goes to the profile of the post's author, not of the user this page shows.
            NavigationService.Navigate(PagesUriHelper.GetPeoplePage(item.User.Id));
        }

        //<summary>
        //标记加载完成的PivotItem
        //<summary>
        private void pvtPeople_LoadedPivotItem(object sender, PivotItemEventArgs e)
        {
            // Both the view model to load and the follow checkbox's routing depend on the header
            // text, so the XAML headers must match these strings exactly.
            pvtItemHeader = (pvtPeople.SelectedItem as PivotItem).Header.ToString();
            switch (pvtItemHeader)
            {
                // Two headers map to the profile item, presumably one for the signed-in user and
                // one for others. Both load the same UserViewModel.
                case "我的主页":
                case "个人主页":
                    // Runs each time this pivot item loads. Repeat calls rely on InitializeData
                    // itself to avoid loading the data twice.
                    m_UserViewModel.InitializeData();
                    break;

                case "关注":
                    m_FollowingViewModel.InitializeData();
                    break;

                case "被关注":
                    m_FollowerViewModel.InitializeData();
                    break;

                // Any other header leaves all view models alone but is still stored in
                // pvtItemHeader.
                default:
                    break;
            }
        }
    }
}
