/*
 * Checks a username and password locally, then hands them to the shared data service's Login call.
 * A busy indicator shows and the login button stays disabled until the service raises LoggedIn.
 * The view subscribes to that service event on Loaded and unsubscribes on Unloaded. It re-raises
 * its own LoggedIn on success and shows a message box on failure. The login button is added to
 * this view's ApplicationBar through the host page on first load.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using SylaTia.Models;
using System;
using Microsoft.Phone.Shell;
using SylaTia.Services;
using SylaTia.Utils;
using Microsoft.Phone.Controls;

namespace SylaTia.Views
{
    public partial class LoginView : UserControl
    {
        public event EventHandler LoggedIn;

        PhoneApplicationPage m_ParentPage;

        public ApplicationBar ApplicationBar { get; private set; }

        public LoginView()
        {
            InitializeComponent();

            // The handler is kept in a field so the same delegate instance is added in Loaded and
            // removed in Unloaded.
            LoggedInEventHandler = new EventHandler<ResponseReceivedEventArgs>(Instance_LoggedIn);

            Loaded += this.LoginView_Loaded;
            Unloaded += LoginView_Unloaded;
            ApplicationBar = new ApplicationBar();
            ApplicationBar.BackgroundColor = (Color)Application.Current.Resources["LoginPhoneChromeColor"];
            ApplicationBar.ForegroundColor = (Color)Application.Current.Resources["CustomPhoneForegroundColor"];
            txbVersionNumber.Text = Helpers.GetVersionNumber();
        }

        private void LoginView_Unloaded(object sender, RoutedEventArgs e)
        {
            DBSDataServices.Instance.LoggedIn -= LoggedInEventHandler;
        }

        private void LoginView_Loaded(object sender, RoutedEventArgs e)
        {
            m_ParentPage = (Application.Current as App).RootFrame.Content as PhoneApplicationPage;
            DBSDataServices.Instance.LoggedIn += LoggedInEventHandler;
            // Loaded can fire more than once, and the null check keeps the login button from being
            // added to the bar again.
            if (m_AppLoginIconButton == null)
            {
                m_AppLoginIconButton = m_ParentPage.CreateApplicationBarIconButton(
                ApplicationBar, "登录", @"/icons/appbar.check.rest.png", appbtnLogin_Click);
            }
        }

        ApplicationBarIconButton m_AppLoginIconButton;
        EventHandler<ResponseReceivedEventArgs> LoggedInEventHandler;

        private void Instance_LoggedIn(object sender, ResponseReceivedEventArgs e)
        {
            ctlBusyIndicator.IsBusy = false;
            if (e != null && e.Error == null && LoggedIn != null)
            {
                LoggedIn(sender, e);
            }
            else if (e != null)
            {
                string msg = "账号/密码不符，请重新输入";
                // The error message is lowercased and trimmed before matching. Only the two
                // missing-parameter codes get their own prompt, and any other error shows the
                // generic credential-mismatch text.
                string error = e.Error.Message.ToLower().Trim();
                if (error == "required_parameter_is_missing: password")
                {
                    msg = "请输入你在豆瓣的注册密码";
                }
                else if (error == "required_parameter_is_missing: username")
                {
                    msg = "请输入你在豆瓣的注册邮箱/手机号";
                }
                MessageBox.Show(msg, "登陆失败", MessageBoxButton.OK);
            }

            // The button is re-enabled after both outcomes so the user can try again after a
            // failure.
            m_AppLoginIconButton.IsEnabled = true;
        }

        private void appbtnLogin_Click(object sender, EventArgs e)
        {
            string username = txtUsername.Text.Trim();
            string password = pwdPassword.Password.Trim();
            if (username == "")
            {
                MessageBox.Show("请输入你在豆瓣的注册邮箱/手机号", "登陆失败", MessageBoxButton.OK);
                return;
            }
            if (password == "")
            {
                MessageBox.Show("请输入你在豆瓣的注册密码", "登陆失败", MessageBoxButton.OK);
                return;
            }
            // Both fields are trimmed before these checks, so a password typed as "  ab  " counts
            // as 2 characters and fails the 4-character minimum.
            if (password.Length < 4)
            {
                MessageBox.Show("密码至少为4个字符", "登陆失败", MessageBoxButton.OK);
                return;
            }
            ctlBusyIndicator.IsBusy = true;
            m_AppLoginIconButton.IsEnabled = false;
            DBSDataServices.Instance.Login(username, password);
        }

    }
}
