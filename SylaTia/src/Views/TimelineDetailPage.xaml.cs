/*
 * Shows one timeline item chosen by the categoryname and id query values, binding a
 * TimelineDetailViewModel and driving a four-button application bar from its property changes. The
 * view model is created on the first Loaded, subscribed on each Loaded and unsubscribed on
 * Unloaded. Data is first fetched when the navigation-in transition ends, and fetched again on
 * Back or Refresh navigation. Buttons stay disabled until the view model reports visible content.
 * The reshare button doubles as delete for the user's own status and as undo for an existing
 * reshare, and each action keeps its button disabled until the view model's callback runs. Tap
 * handlers open user, web, photo and reply pages, enlarge a single image, or toggle between a
 * photo list and a panorama.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.ComponentModel;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using SylaTia.Controls;
using SylaTia.ViewModels;
using SylaTia.Utils;
using SylaTia.Models;
using Uri = System.Uri;

namespace SylaTia.Views
{
    public partial class TimelineDetailPage : PhoneApplicationPage
    {
        /// <summary>
        /// Created on the first Loaded that finds both query keys, then reused on later Loaded
        /// calls; it is also the page's DataContext.
        /// </summary>
        private TimelineDetailViewModel m_TimelineDetailViewModel;
        /// <summary>
        /// Application Bar刷新按钮
        /// </summary>
        private ApplicationBarIconButton m_RefreshApplicationButton;
        /// <summary>
        /// Application Bar评论按钮
        /// </summary>
        private ApplicationBarIconButton m_CommentApplicationButton;
        /// <summary>
        /// Application Bar转播按钮
        /// </summary>
        private ApplicationBarIconButton m_ResharedApplicationButton;
        /// <summary>
        /// Application Bar加心按钮
        /// </summary>
        private ApplicationBarIconButton m_LikeApplicationButton;
        /// <summary>
        /// Kept so the handler attached on Loaded can be detached on Unloaded, since both events
        /// can run several times for one page instance.
        /// </summary>
        private PropertyChangedEventHandler m_TimelineDetailViewModel_PropertyChangedEventHandler;
        /// <summary>
        /// Set after the first Refresh triggered by the in transition, so later transitions do not
        /// fetch again.
        /// </summary>
        private bool m_IsInitializedData;

        public TimelineDetailPage()
        {
            InitializeComponent();
            this.m_RefreshApplicationButton = this.CreateApplicationBarIconButton("刷新", "/icons/appbar.refresh.rest.png", this.appbtnRefresh_Click);
            this.m_CommentApplicationButton = this.CreateApplicationBarIconButton("评论", "/icons/appbar.comment.rest.png", this.appbtnComment_Click);
            this.m_ResharedApplicationButton = this.CreateApplicationBarIconButton("转播", "/icons/appbar.reshare.rest.png", this.appbtnReshare_Click);
            this.m_LikeApplicationButton = this.CreateApplicationBarIconButton("赞", "/icons/appbar.like.rest.png", this.appbtnLike_Click);
            // All four buttons start disabled and are enabled together only when ContentVisibility
            // becomes Visible.
            this.m_RefreshApplicationButton.IsEnabled = false;
            this.m_CommentApplicationButton.IsEnabled = false;
            this.m_ResharedApplicationButton.IsEnabled = false;
            this.m_LikeApplicationButton.IsEnabled = false;
            this.m_TimelineDetailViewModel_PropertyChangedEventHandler = new PropertyChangedEventHandler(m_TimelineDetailViewModel_PropertyChanged);
            this.Loaded += new RoutedEventHandler(TimelineDetailPage_Loaded);
            this.Unloaded += new RoutedEventHandler(TimelineDetailPage_Unloaded);
        }

        private void TimelineDetailPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.NavigationContext.QueryString.ContainsKey("categoryname") && this.NavigationContext.QueryString.ContainsKey("id"))
            {
                if (m_TimelineDetailViewModel == null)
                {
                    ulong Id = 0;
                    // An id that fails to parse leaves Id at 0, and the view model is still
                    // created with that value.
                    ulong.TryParse(this.NavigationContext.QueryString["id"], out Id);
                    string CategoryName = this.NavigationContext.QueryString["categoryname"];
                    this.m_TimelineDetailViewModel = new TimelineDetailViewModel(CategoryName, Id);
                    this.DataContext = this.m_TimelineDetailViewModel;
                }
                // Subscribes on every Loaded; the matching unsubscribe in Unloaded keeps one
                // subscription at a time.
                m_TimelineDetailViewModel.PropertyChanged += m_TimelineDetailViewModel_PropertyChangedEventHandler;
            }
            else
            {
                // Without both keys there is nothing to show, so the page navigates straight back.
                this.NavigationService.GoBack();
            }
        }

        private void TimelineDetailPage_Unloaded(object sender, RoutedEventArgs e)
        {
            if (m_TimelineDetailViewModel != null)
            {
                m_TimelineDetailViewModel.PropertyChanged -= m_TimelineDetailViewModel_PropertyChangedEventHandler;
            }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            // A page recreated after tombstoning has no view model to refresh until Loaded makes one.
            if (this.m_TimelineDetailViewModel != null && (e.NavigationMode == NavigationMode.Back || e.NavigationMode == NavigationMode.Refresh))
            {
                // Reuses the refresh button's handler, which ignores sender and e, so null is
                // passed for both.
                this.appbtnRefresh_Click(null, null);
            }
        }

        private void NavigationInTransition_EndTransition(object sender, RoutedEventArgs e)
        {
            // Runs the first fetch once per page instance, after the in transition has finished,
            // and only if Loaded has already created the view model.
            if (this.m_TimelineDetailViewModel != null && !this.m_IsInitializedData)
            {
                this.m_TimelineDetailViewModel.Refresh();
                this.m_IsInitializedData = true;
            }
        }

        private void m_TimelineDetailViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Each branch reacts to one view-model property name, and any other name is ignored.
            if (e.PropertyName == "IsCommentCountZero")
            {
                // With no comments, a placeholder text and its border are shown and the comment
                // list is hidden; otherwise the reverse.
                this.txtCommentArea.Text = this.m_TimelineDetailViewModel.IsCommentCountZero ? "还没有人回复..." : "";
                this.brdCommentArea.Visibility = this.m_TimelineDetailViewModel.IsCommentCountZero ? Visibility.Visible : Visibility.Collapsed;
                this.itmComment.Visibility = this.m_TimelineDetailViewModel.IsCommentCountZero ? Visibility.Collapsed : Visibility.Visible;
            }
            else if (e.PropertyName == "IsResharedCountZero")
            {
                // The loading text is hidden on the first IsResharedCountZero notice, whatever its
                // value.
                this.txtLoadingReshared.Visibility = Visibility.Collapsed;
                this.txtNoReshared.Visibility = this.m_TimelineDetailViewModel.IsResharedCountZero ? Visibility.Visible : Visibility.Collapsed;
                this.stpResharedCount.Visibility = this.m_TimelineDetailViewModel.IsResharedCountZero ? Visibility.Collapsed : Visibility.Visible;
            }
            else if (e.PropertyName == "ContentVisibility")
            {
                // Enabling works in one direction only: a later change of ContentVisibility away
                // from Visible does not disable the buttons.
                if (this.m_TimelineDetailViewModel.ContentVisibility == Visibility.Visible)
                {
                    this.m_RefreshApplicationButton.IsEnabled = true;
                    this.m_CommentApplicationButton.IsEnabled = true;
                    this.m_ResharedApplicationButton.IsEnabled = true;
                    this.m_LikeApplicationButton.IsEnabled = true;
                }
            }
            else if (e.PropertyName == "HaveReshared")
            {
                // IsSelfStatus is read here, on the HaveReshared notice. For the user's own status
                // the reshare button turns into a delete button and like is disabled.
                if (this.m_TimelineDetailViewModel.IsSelfStatus)
                {
                    this.m_ResharedApplicationButton.Text = "删除";
                    this.m_ResharedApplicationButton.IconUri = new Uri("/icons/appbar.minus.rest.png", UriKind.Relative);
                    this.m_LikeApplicationButton.IsEnabled = false;
                }
                else
                {
                    this.m_ResharedApplicationButton.Text = this.m_TimelineDetailViewModel.HaveReshared ? "取消转播" : "转播";
                    this.m_ResharedApplicationButton.IconUri = this.m_TimelineDetailViewModel.HaveReshared ? new Uri("/icons/appbar.antireshare.rest.png", UriKind.Relative) : new Uri("/icons/appbar.reshare.rest.png", UriKind.Relative);
                }
            }
            else if (e.PropertyName == "HaveLiked")
            {
                // Text and icon switch between the like and undo-like states.
                this.m_LikeApplicationButton.Text = this.m_TimelineDetailViewModel.HaveLiked ? "取消赞" : "赞";
                this.m_LikeApplicationButton.IconUri = this.m_TimelineDetailViewModel.HaveLiked ? new Uri("/icons/appbar.antilike.rest.png", UriKind.Relative) : new Uri("/icons/appbar.like.rest.png", UriKind.Relative);
            }
        }

        private void appbtnRefresh_Click(object sender, EventArgs e)
        {
            // The buttons are enabled only from view-model notices, so a click implies the view
            // model exists; OnNavigatedTo checks for null before calling this.
            this.m_TimelineDetailViewModel.Refresh();
        }

        private void appbtnComment_Click(object sender, EventArgs e)
        {
            string ReplyInfo = "添加回复";
            if (m_TimelineDetailViewModel.StatusPack != null && m_TimelineDetailViewModel.StatusPack.Status != null && !string.IsNullOrEmpty(m_TimelineDetailViewModel.StatusPack.Status.Text))
            {
                var Information = m_TimelineDetailViewModel.StatusPack.Status.RawTextTextualize();
                // The caption is the base text plus at most the first 15 characters of the
                // textualized status, followed by "...". A 40-character text contributes its first
                // 15 characters; a 6-character text is used whole and still gets "...".
                ReplyInfo += " - " + Information.Substring(0, Information.Length > 15 ? 15 : Information.Length) + "...";
            }
            // Empty strings are passed for the user id and screen name; mnuReplyComment_Click
            // fills these with the comment author's values instead.
            this.NavigationService.Navigate(PagesUriHelper.GetNewSayingPage((byte)NewStatusPageNavigationType.Reply, this.m_TimelineDetailViewModel.Id, "", "", ReplyInfo));
        }

        private void appbtnReshare_Click(object sender, EventArgs e)
        {
            // The button stays disabled for the whole action. It is re-enabled on every cancel or
            // completion path except deleting the user's own status, which leaves the page.
            this.m_ResharedApplicationButton.IsEnabled = false;
            if (this.m_TimelineDetailViewModel.IsSelfStatus)
            {
                if (MessageBox.Show("是否删除？", "豆瓣说", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                {
                    this.m_ResharedApplicationButton.IsEnabled = true;
                    return;
                }

                // Only when the delete callback runs are all four buttons disabled and the page
                // navigated back.
                this.m_TimelineDetailViewModel.DeleteStatus(() =>
                {
                    this.m_RefreshApplicationButton.IsEnabled = false;
                    this.m_CommentApplicationButton.IsEnabled = false;
                    this.m_ResharedApplicationButton.IsEnabled = false;
                    this.m_LikeApplicationButton.IsEnabled = false;
                    this.NavigationService.GoBack();
                });
                return;
            }

            // An existing reshare is undone through DeleteStatus without a confirmation prompt,
            // unlike a new reshare.
            if (this.m_TimelineDetailViewModel.HaveReshared)
            {
                this.m_TimelineDetailViewModel.DeleteStatus(() =>
                {
                    this.m_ResharedApplicationButton.IsEnabled = true;
                });
                return;
            }

            if (MessageBox.Show("转播这条消息给我的关注者？", "豆瓣说", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
            {
                this.m_ResharedApplicationButton.IsEnabled = true;
                return;
            }

            // The button comes back on only when the Reshare callback runs.
            this.m_TimelineDetailViewModel.Reshare(() =>
            {
                this.m_ResharedApplicationButton.IsEnabled = true;
            });
            return;
        }

        private void appbtnLike_Click(object sender, EventArgs e)
        {
            // The button stays disabled until the Like callback runs, which blocks repeated taps;
            // its text and icon follow the HaveLiked notice.
            this.m_LikeApplicationButton.IsEnabled = false;
            this.m_TimelineDetailViewModel.Like(() =>
            {
                this.m_LikeApplicationButton.IsEnabled = true;
            });
        }

        private void CommentRowUser_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Taps are ignored while the view model is busy.
            if (this.m_TimelineDetailViewModel.IsBusy)
            {
                return;
            }

            // 得到事件源对象的依赖属性对象
            var DependencyObj = sender as DependencyObject;
            if (DependencyObj != null)
            {
                // 进而得到其上下文菜单
                ContextMenu ContextMenu = ContextMenuService.GetContextMenu(DependencyObj);
                // Opens the context menu attached to the tapped element, if there is one and it is
                // not already open.
                if (ContextMenu != null && !ContextMenu.IsOpen)
                {
                    ContextMenu.IsOpen = true;
                }
            }
        }

        private void mnuUserDetail_Click(object sender, RoutedEventArgs e)
        {
            MenuItem Menu = (MenuItem)sender;
            // The comment comes from the menu item's DataContext; if that is not a Comment,
            // nothing happens.
            Comment  Comment = Menu.DataContext as Comment;
            if (Comment != null)
            {
                this.NavigationService.Navigate(PagesUriHelper.GetPeoplePage(Comment.User.Id));
            }
        }

        private void mnuReplyComment_Click(object sender, RoutedEventArgs e)
        {
            MenuItem Menu = (MenuItem)sender;
            Comment Comment = Menu.DataContext as Comment;
            if (Comment != null)
            {
                string ReplyInfo = "回复 - " + Comment.User.ScreenName;
                var Information = Comment.RawTextTextualize();
                // The caption holds the author's screen name and at most the first 10 characters
                // of the comment text, then "..."; shorter text is used whole.
                ReplyInfo += ": " + Information.Substring(0, Information.Length > 10 ? 10 : Information.Length) + "...";
                this.NavigationService.Navigate(PagesUriHelper.GetNewSayingPage((byte)NewStatusPageNavigationType.Reply, this.m_TimelineDetailViewModel.Id, Comment.User.Uid, Comment.User.ScreenName, ReplyInfo));
            }
        }

        private void HyperlinkButton_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            HyperlinkButton Button = (HyperlinkButton) sender;
            // The link target is stored in Tag. Setting Handled keeps the tap from bubbling to the
            // Tap handlers of parent elements.
            this.NavigationService.Navigate(PagesUriHelper.GetWebBrowserPage(Button.Tag.ToString()));
            e.Handled = true;
        }

        private void PhotoHyperlinkButton_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            HyperlinkButton Button = (HyperlinkButton)sender;
            TimelineItem Item = (TimelineItem)Button.DataContext;

            // Items whose category is "photo", in any letter case, open the photo album page; all
            // other items open the first attachment's Href in the web browser page.
            if (Item.Category != null && Item.Category.ToLower() == "photo")
            {
                string Href = Item.Attachments[0].ExpandedHref;
                // Takes the last path segment of an href that ends in "/". For
                // "a/photos/photo/123/" (length 19), searching back from index 17 finds the slash
                // at 14, so Index is 15. Substring(15, 19-15-1) then gives "123" without the
                // trailing slash.
                int Index = Href.LastIndexOf('/', Href.Length - 2) + 1;
                string PhotoId = Item.Attachments[0].ExpandedHref.Substring(Index, Href.Length - Index - 1);
                string PhotoType = "album";
                // The type becomes "photo" only if "/photos/photo/" appears after position 0;
                // otherwise it stays "album".
                if (Href.IndexOf("/photos/photo/") > 0)
                {
                    PhotoType = "photo";
                }
                this.NavigationService.Navigate(PagesUriHelper.GetPhotoAlbumPage(PhotoType, PhotoId));
            }
            else
            {
                // Uses Href here, whereas the photo branch parses ExpandedHref.
                this.NavigationService.Navigate(PagesUriHelper.GetWebBrowserPage(Item.Attachments[0].Href));
            }
            
            e.Handled = true;
        }

        private void grdUserInformation_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Grid Grid = (Grid)sender;
            TimelineItem Item = Grid.DataContext as TimelineItem;
            if (Item != null)
            {
                this.NavigationService.Navigate(PagesUriHelper.GetPeoplePage(Item.User.Id));
            }
        }

        private void lsbReshareUsers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            User user = this.lsbReshareUsers.SelectedItem as User;
            if (user != null)
            {
                this.NavigationService.Navigate(PagesUriHelper.GetPeoplePage(user.Id));
            }
        }

        private void ctlSingleImage_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            var Element = (PlaceHolderImage)sender;
            TimelineItem Item = Element.DataContext as TimelineItem;
            // Toggles the first media between small and enlarged: if the element currently shows
            // the small Src it switches to a larger source, otherwise it switches back to small.
            if (Item != null && Item.Attachments != null && Item.Attachments.Count > 0 && Item.Attachments[0].Medias.Count > 0)
            {
                Media SingleMedia = Item.Attachments[0].Medias[0];
                if (SingleMedia.Src == Element.ImageSrc)
                {
                    Element.IsShowProgressBar = true;
                    // OriginalSrc is preferred. When it is empty, the small URL with "/small/"
                    // replaced by "/median/" is used, and any exception from Replace leaves
                    // continueLoadSrc unchanged.
                    string continueLoadSrc = SingleMedia.OriginalSrc;
                    if (string.IsNullOrEmpty(continueLoadSrc))
                    {
                        try
                        {
                            continueLoadSrc = SingleMedia.Src.Replace("/small/", "/median/");
                        }
                        catch { }
                    }
                    Element.ImageSrc = continueLoadSrc;
                    // The returned pair is read as width at [0] and height at [1], fitted to a
                    // width of 450.
                    var Size = SingleMedia.Sizes.GetMedianFitWidth(450);
                    Element.Width = Size[0];
                    Element.Height = Size[1];
                    
                    Element.Margin = new Thickness(0, 0, 0, 8);
                    // The enlarged image moves to column 1, row 0 with a bottom margin, while the
                    // small image returns to column 0, row 1 with no margin.
                    Grid.SetColumn(Element, 1);
                    Grid.SetRow(Element, 0);
                }
                else
                {
                    Element.IsShowProgressBar = true;
                    Element.ImageSrc = SingleMedia.Src;
                    Element.Width = SingleMedia.Sizes.Small[0];
                    Element.Height = SingleMedia.Sizes.Small[1];

                    Element.Margin = new Thickness(0);
                    Grid.SetColumn(Element, 0);
                    Grid.SetRow(Element, 1);
                }
            }
        }

        private void grdPhotoList_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Grid SourceGrid = (Grid)sender;
            // Relies on the grid's first child being the thumbnail ListBox and its second the
            // Panorama; each tap swaps which of the two is visible.
            ListBox PhotoGalleryListBox = (ListBox)SourceGrid.Children[0];
            Panorama PhotoGalleryPanorama = (Panorama)SourceGrid.Children[1];
            if (PhotoGalleryListBox.Visibility == Visibility.Collapsed)
            {
                PhotoGalleryListBox.Visibility = Visibility.Visible;
                PhotoGalleryPanorama.Visibility = Visibility.Collapsed;
            }
            else
            {
                PhotoGalleryListBox.Visibility = Visibility.Collapsed;
                PhotoGalleryPanorama.Visibility = Visibility.Visible;
                if (PhotoGalleryPanorama.ItemsSource == null)
                {
                    // The panorama items are set only on the first switch, to the first
                    // attachment's media list.
                    PhotoGalleryPanorama.ItemsSource = m_TimelineDetailViewModel.TimelineItem.Attachments[0].Medias;
                }
                // Opens at the media selected in the list; with nothing selected, SelectedIndex -1
                // is clamped to 0, so the first media is shown.
                PhotoGalleryPanorama.DefaultItem = m_TimelineDetailViewModel.TimelineItem.Attachments[0].Medias[Math.Max(PhotoGalleryListBox.SelectedIndex, 0)];
            }
        }
    }
}
