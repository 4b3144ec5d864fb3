/*
 * Hosts a pivot with two tabs, one bound to a mention view model and one to a notification view
 * model, both created on the first Loaded. An index in the query string, if present, picks the
 * starting tab. Each tab's data is initialized when its pivot item loads. The shared refresh
 * button acts on the selected tab, found by comparing header text. The page subscribes to both
 * models' PropertyChanged on every Loaded and unsubscribes on Unloaded, enabling refresh only
 * while the reporting model is not busy.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using SylaTia.ViewModels;
using SylaTia.Utils;
using SylaTia.Models;

namespace SylaTia.Views
{
    public partial class MentionPage : PhoneApplicationPage
    {
        MentionViewModel m_MentionViewModel;
        NotificationViewModel m_NotificationViewModel;

        private ApplicationBarIconButton m_ApplicationBarButtonRefresh;

        PropertyChangedEventHandler m_MentionViewModel_PropertyChangedEventHandler;
        PropertyChangedEventHandler m_NotificationViewModel_PropertyChangedEventHandler;

        public MentionPage()
        {
            InitializeComponent();
            // The first bar button is taken as refresh and starts disabled; the view models'
            // IsBusy changes enable it later.
            m_ApplicationBarButtonRefresh = this.ApplicationBar.Buttons[0] as ApplicationBarIconButton;
            m_ApplicationBarButtonRefresh.IsEnabled = false;

            Loaded += this.MentionPage_Loaded;
            Unloaded += MentionPage_Unloaded;

            // These delegates are stored as fields so Unloaded removes the same instances that
            // Loaded added.
            m_MentionViewModel_PropertyChangedEventHandler = MentionViewModel_PropertyChanged;
            m_NotificationViewModel_PropertyChangedEventHandler = NotificationViewModel_PropertyChanged;
        }

        /// <summary>
        /// Set once the models exist, so later Loaded events reuse the same models instead of
        /// creating new ones.
        /// </summary>
        bool m_IsLoaded;

        private void MentionPage_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!m_IsLoaded)
            {
                if (this.NavigationContext.QueryString.ContainsKey("index"))
                {
                    // TryParse leaves index at 0 on failure, so a non-numeric value or one outside
                    // 0–255, such as 300, opens the first tab.
                    byte index = 0;
                    byte.TryParse(this.NavigationContext.QueryString["index"],
                        out index);
                    pvtMention.SelectedIndex = index;
                }
             
                m_MentionViewModel = new MentionViewModel();
                m_NotificationViewModel = new NotificationViewModel();

                this.pvtItemMention.DataContext = m_MentionViewModel;
                this.pvtItemNotification.DataContext = m_NotificationViewModel;
                m_IsLoaded = true;
            }

            m_MentionViewModel.PropertyChanged += m_MentionViewModel_PropertyChangedEventHandler;
            m_NotificationViewModel.PropertyChanged += m_NotificationViewModel_PropertyChangedEventHandler;
        }

        void MentionPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // On every unload with at least one notification loaded, DeleteData is called; a null
            // or empty list skips it.
            if (m_NotificationViewModel.Notifications != null && 
                m_NotificationViewModel.Notifications.Count > 0)
            {
                m_NotificationViewModel.DeleteData();
            }

            m_MentionViewModel.PropertyChanged -= m_MentionViewModel_PropertyChangedEventHandler;
            m_NotificationViewModel.PropertyChanged -= m_NotificationViewModel_PropertyChangedEventHandler;
        }

        private void MentionViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsBusy")
            {
                // Both handlers write to the same button, so whichever model last reported IsBusy
                // decides its state.
                m_ApplicationBarButtonRefresh.IsEnabled = !m_MentionViewModel.IsBusy;
            }
        }

        private void NotificationViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsBusy")
            {
                m_ApplicationBarButtonRefresh.IsEnabled = !m_NotificationViewModel.IsBusy;
            }
        }

        private void pvtMention_LoadedPivotItem(object sender, PivotItemEventArgs e)
        {
            string pivotTitle = (pvtMention.SelectedItem as PivotItem).Header.ToString();
            // Tabs are told apart only by header text, so the mention tab's header must match this
            // literal exactly; any other header is treated as the notification tab.
            if (pivotTitle == "提到我")
            {
                m_MentionViewModel.InitializeData();
            }
            else
            {
                m_NotificationViewModel.InitializeData();
            }

        }

        private void btnMoreMention_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Button btn = (Button)sender;
            btn.Content = "加载中";
            // Marking the tap handled stops it here, so it does not bubble to parent elements
            // while the next page is requested.
            e.Handled = true;
            m_MentionViewModel.More();
        }

        private void btnMoreNotification_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            Button btn = (Button)sender;
            btn.Content = "加载中";
            e.Handled = true;
            m_NotificationViewModel.More();
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            string pivotTitle = (pvtMention.SelectedItem as PivotItem).Header.ToString();
            if (pivotTitle == "提到我")
            {
                m_MentionViewModel.Refresh();
            }
            else
            {
                m_NotificationViewModel.Refresh();
            }

        }

        private void NotificationItem_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            var tappedItem = sender as ListBoxItem;
            var notification = tappedItem.DataContext as Notification;
            this.NavigationService.Navigate(
                PagesUriHelper.GetTimelineDetailPage("", notification.Target.Id));
        }

        private void MentionsItem_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            var tappedItem = sender as ListBoxItem;
            var commentMentions = tappedItem.DataContext as CommentMentions;
            // A mention entry without its own Status opens the status held by its Mentions object
            // instead.
            if (commentMentions.Status == null)
            {
                this.NavigationService.Navigate(
                    PagesUriHelper.GetTimelineDetailPage("", commentMentions.Mentions.Status.Id));
                return;
            }
            this.NavigationService.Navigate(
                PagesUriHelper.GetTimelineDetailPage("", commentMentions.Status.Id));

        }
    }
}
