/*
 * Settings page that opens on a pivot item chosen by the navigation query and binds to a new
 * SettingViewModel. It asks for confirmation before going to the login page. Setup runs only on
 * the first Loaded, because Loaded fires again when the user navigates back to this page.
 */
using SylaTia.ViewModels;
using Microsoft.Phone.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using SylaTia.Utils;

namespace SylaTia.Views
{
    public partial class SettingPage : PhoneApplicationPage
    {
        SettingViewModel m_SettingViewModel;
        /// <summary>
        /// Keeps later Loaded events from resetting the pivot position and replacing the view
        /// model.
        /// </summary>
        bool m_IsLoaded = false;

        public SettingPage()
        {
            InitializeComponent();
            Loaded += SettingPage_Loaded;
            txbVersionNumber.Text = Helpers.GetVersionNumber();
        }

        void SettingPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (!m_IsLoaded)
            {
                if (NavigationContext.QueryString.ContainsKey("index"))
                {
                    byte index = 0;
                    // Non-numeric text or a value above 255 fails to parse and leaves index at 0,
                    // which selects the first pivot item.
                    byte.TryParse(NavigationContext.QueryString["index"],out index);
                    pvtSetting.SelectedIndex = index;
                }
                m_SettingViewModel = new SettingViewModel();
                this.DataContext = m_SettingViewModel;
                m_IsLoaded = true;
            }
        }

        //注销
        private void btnLogout_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("确认退出登录吗？", "豆瓣说", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                // Cancelling the dialog leaves the user on this page with nothing changed.
                NavigationService.Navigate(PagesUriHelper.GetLoginPage());
            }
        }
    }
}
