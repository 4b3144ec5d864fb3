/*
 * Shows the timeline categories as pivot pages bound to the shared TimelineViewModel, whose pivot
 * items are TimelineCategoryViewModel objects. A category initializes its data when its pivot item
 * loads, and refresh and more act on whichever category is selected. Taps on links, photos,
 * avatars and rows become navigations built by PagesUriHelper. Each inner tap is marked handled so
 * that the row's tap handler does not also run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using SylaTia.ViewModels;
using SylaTia.Controls;
using SylaTia.Models;
using System.ComponentModel;
using GestureEventArgs = System.Windows.Input.GestureEventArgs;

namespace SylaTia.Views
{
    public partial class TimelinePage : PhoneApplicationPage
    {
        private TimelineViewModel m_ViewModel;
        /// <summary>
        /// The handler is kept in a field so that the same delegate instance is added on Loaded and
        /// removed on Unloaded.
        /// </summary>
        private PropertyChangedEventHandler m_ViewModel_PropertyChangedEventHandler;

        /// <summary>
        /// Loaded fires again when the user returns to the page. This flag makes the query-string
        /// category index apply only on the first load, so a return keeps the current pivot page.
        /// </summary>
        private bool m_IsLoaded = false;
        
        public TimelinePage()
        {
            InitializeComponent();
            m_ViewModel = TimelineViewModel.Instance;
            this.DataContext = m_ViewModel;
            m_ViewModel_PropertyChangedEventHandler = new PropertyChangedEventHandler(ViewModel_PropertyChanged);
            Loaded += new RoutedEventHandler(TimelinePage_Loaded);
            Unloaded += new RoutedEventHandler(TimelinePage_Unloaded);      
        }
        

        void TimelinePage_Loaded(object sender, RoutedEventArgs e)
        {
            // This subscription runs on every Loaded, before the first-load check, because
            // Unloaded removes it each time.
            m_ViewModel.PropertyChanged += m_ViewModel_PropertyChangedEventHandler;

            if (m_IsLoaded) return;

            byte categoryIndex = 0;
            if (NavigationContext.QueryString.ContainsKey("categoryindex"))
            {
                // A missing, non-numeric or out-of-byte-range value leaves the index at 0, which
                // is the first category.
                byte.TryParse(NavigationContext.QueryString["categoryindex"], out categoryIndex);
            }
            pvtRoot.SelectedIndex = categoryIndex; 

            m_IsLoaded = true;           
        }

        private void TimelinePage_Unloaded(object sender, RoutedEventArgs e)
        {
            m_ViewModel.PropertyChanged -= m_ViewModel_PropertyChangedEventHandler;
        }

        private void pvtRoot_LoadedPivotItem(object sender, PivotItemEventArgs e)
        {
            TimelineCategoryViewModel vm = pvtRoot.SelectedItem as TimelineCategoryViewModel;

            // This runs for the selected item each time a pivot item finishes loading.
            vm.InitializeData();            
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            
        }
        private void appmnuSetting_Click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(PagesUriHelper.GetSettingPage());
        }

        private void btnNewSaying_Click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(PagesUriHelper.GetNewSayingPage());
        }

        private void btnPerson_Click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(PagesUriHelper.GetPeoplePage());
        }

        private void btnMention_Click(object sender, EventArgs e)
        {
            NavigationService.Navigate(PagesUriHelper.GetMentionPage(0));
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            TimelineCategoryViewModel vm = this.pvtRoot.SelectedItem as TimelineCategoryViewModel;
            vm.Refresh();
        }

        private void HyperlinkButton_Tap(object sender, GestureEventArgs e)
        {
            HyperlinkButton hlk = (HyperlinkButton)sender;
            // The link's Tag holds the target URL, which becomes the url query value of the
            // browser page.
            NavigationService.Navigate(PagesUriHelper.GetWebBrowserPage(hlk.Tag.ToString()));
            e.Handled = true;
        }

        private void PhotoHyperlinkButton_Tap(object sender, GestureEventArgs e)
        {
            HyperlinkButton hlk = (HyperlinkButton)sender;
            TimelineItem item = (TimelineItem)hlk.DataContext;
            if (item.Category != null && item.Category.ToLower() == "photo")
            {
                // The first attachment's expanded address is taken to end in an id followed by one
                // trailing character. For "a/photos/photo/123/" (length 19), the search for "/"
                // starts at index 17 and finds 14. That makes idstart 15, and the id is 19 − 15 −
                // 1 = 3 characters long: "123".
                string expandedHref = item.Attachments[0].ExpandedHref;
                int idstart = expandedHref.LastIndexOf("/", expandedHref.Length - 2) + 1;
                string id = item.Attachments[0].ExpandedHref.Substring(idstart, expandedHref.Length - idstart - 1);
                string type = "album";
                // The type becomes "photo" only when "/photos/photo/" occurs after position 0.
                // Otherwise the id is opened as an album.
                if(expandedHref.IndexOf("/photos/photo/") > 0)
                {
                    type = "photo";
                }
                NavigationService.Navigate(PagesUriHelper.GetPhotoAlbumPage(type, id));
            }
            else
            {
                // Posts in other categories open the attachment's plain Href in the browser page.
                NavigationService.Navigate(PagesUriHelper.GetWebBrowserPage(item.Attachments[0].Href));
            }
            e.Handled = true;
        }

        private void imgUserAvatar_Tap(object sender, GestureEventArgs e)
        {
            UserAvatarImage avatar = (UserAvatarImage)sender;
            TimelineItem item = (TimelineItem)avatar.DataContext;
            e.Handled = true;
            NavigationService.Navigate(PagesUriHelper.GetPeoplePage(item.User.Id));
            
        }

        private void btnMore_Tap(object sender, GestureEventArgs e)
        {
            e.Handled = true;
            TimelineCategoryViewModel vm = this.pvtRoot.SelectedItem as TimelineCategoryViewModel;
            vm.More();
        }

        //示进入详细页面
        private void ListBox_Tap(object sender, GestureEventArgs e)
        {
            ListBox ltb = sender as ListBox;

            // Navigation happens only when the tap left a row selected. The list's data context is
            // the category view model, and its CategoryName goes with the item id to the detail
            // page.
            if (ltb.SelectedItem != null)
            {
                TimelineCategoryViewModel vm = ltb.DataContext as TimelineCategoryViewModel;

                TimelineItem item = ltb.SelectedItem as TimelineItem;

                NavigationService.Navigate(PagesUriHelper.GetTimelineDetailPage(vm.CategoryName, item.Id));
            }
        }

    }
}
