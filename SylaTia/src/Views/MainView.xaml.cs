/*
 * Hosts a panorama whose panels drive the parent page's application bar and navigation, with every
 * navigation going through the page passed to the constructor. Show and Hide toggle visibility and
 * attach or detach the shared TimelineViewModel singleton on the home panel. The photo and culture
 * panels bind lazily, so their first Loaded event finds the category by name, sets it as
 * DataContext and starts its data load. Across the handlers, panorama index 1 means photo and 2
 * means culture.
 */
namespace SylaTia.Views
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using Microsoft.Phone.Controls;
    using SylaTia.ViewModels;
    using SylaTia.Models;
    using SylaTia.Utils;
    using Uri = System.Uri;

    public partial class MainView : UserControl
    {
        /// <summary>
        /// Kept because a UserControl has no NavigationService or ApplicationBar of its own, so
        /// both are reached through this page.
        /// </summary>
        private PhoneApplicationPage m_ParentPage;
        private TimelineViewModel ViewModel
        {
            get { return TimelineViewModel.Instance; }
        }

        public MainView(PhoneApplicationPage parentPage)
        {
            InitializeComponent();
            this.m_ParentPage = parentPage;
        }

        public void Show()
        {
            this.Visibility = Visibility.Visible;
            this.panitemPhotoHome.DataContext = TimelineViewModel.Instance;
        }

        public void Hide()
        {
            this.Visibility = Visibility.Collapsed;
            // Detaching the singleton drops the home panel's bindings while the view is hidden.
            this.panitemPhotoHome.DataContext = null;
        }

        private void btnNewSaying_Click(object sender, RoutedEventArgs e)
        {
            this.m_ParentPage.NavigationService.Navigate(PagesUriHelper.GetNewSayingPage());
        }

        private void btnTakePhoto_Click(object sender, RoutedEventArgs e)
        {
            // While IsZuneConnected is true only a message box is shown; otherwise the new-saying
            // page opens for the Photo item type, passed as a byte.
            if (NetworkHelper.IsZuneConnected)
            {
                MessageBox.Show("温馨提示：使用此功能需要您先断开手机与电脑软件Zune的连接。", "随手说", MessageBoxButton.OK);
            }
            else
            {
                this.m_ParentPage.NavigationService.Navigate(PagesUriHelper.GetNewSayingPage((byte)TimelineItemType.Photo, 0));
            }
        }

        private void panitemPhoto_Loaded(object sender, RoutedEventArgs e)
        {
            LoadPanoramaData(sender, "photo");
        }

        private void panitemCulture_Loaded(object sender, RoutedEventArgs e)
        {
            LoadPanoramaData(sender, "culture");
        }

        private void Panorama_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each panel's bar comes from this control's resources, and any index other than 1 or
            // 2 leaves the page with no application bar.
            if (this.panRoot.SelectedIndex == 1)
            {
                this.m_ParentPage.ApplicationBar = (Microsoft.Phone.Shell.ApplicationBar)this.Resources["PhotoApplicationBar"];
                return;
            }
            if (this.panRoot.SelectedIndex == 2)
            {
                this.m_ParentPage.ApplicationBar = (Microsoft.Phone.Shell.ApplicationBar)this.Resources["CultureApplicationBar"];
                return;
            }
            this.m_ParentPage.ApplicationBar = null;
        }

        private void LoadPanoramaData(object sender, string categoryName)
        {
            var panItem = (PanoramaItem)sender;
            // A non-null DataContext means the panel is already loaded, so repeated Loaded events
            // do not call InitializeData again; if no category matches the name, the panel stays
            // unbound and tries again on its next Loaded.
            if (panItem.DataContext != null)
            {
                return;
            }
            var categories = from c in this.ViewModel.Categories where c.CategoryName == categoryName select c;
            var category = categories.FirstOrDefault();
            if (category != null)
            {
                panItem.DataContext = category;
                category.InitializeData();
            }
        }

        private void MorePhoto_Click(object sender, EventArgs e)
        {
            this.m_ParentPage.NavigationService.Navigate(new Uri("/Views/TimelinePage.xaml?categoryindex=2", UriKind.Relative));
        }

        private void MoreCulture_Click(object sender, EventArgs e)
        {
            this.m_ParentPage.NavigationService.Navigate(new Uri("/Views/TimelinePage.xaml?categoryindex=3", UriKind.Relative));
        }

        private void imgPhoto_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            var img = (UserControl)sender;
            var item = (TimelineItem)img.DataContext;
            if (item != null)
            {
                // Any selected index other than 1 is treated as culture.
                string categoryName = this.panRoot.SelectedIndex == 1 ? "photo" : "culture";
                this.m_ParentPage.NavigationService.Navigate(PagesUriHelper.GetTimelineDetailPage(categoryName, item.Id));
            }
        }

        private void btnMore_Click(object sender, RoutedEventArgs e)
        {
            var btn = (Button)sender;
            var item = (TimelineItem)btn.DataContext;
            if (item != null)
            {
                // Panel index 1 (photo) maps to category index "2" and any other index to "3", the
                // same values MorePhoto_Click and MoreCulture_Click use.
                string categoryIndex = this.panRoot.SelectedIndex == 1 ? "2" : "3";
                this.m_ParentPage.NavigationService.Navigate(new Uri("/Views/TimelinePage.xaml?categoryindex=" + categoryIndex, UriKind.Relative));
            }
        }
    }
}
