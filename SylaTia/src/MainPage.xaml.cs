/*
 * Hosts a main view and a login view in one page grid and switches between them by authentication
 * state. OnNavigatedTo handles a login=true query by logging out, clearing the timeline view model
 * and clearing navigation history. Loaded then shows the login view when not authenticated;
 * otherwise it shows the main view and forwards a FileId query to the new-saying page. When the
 * login view raises LoggedIn, a turnstile out transition plays on the login view, and then the
 * main view is shown with an in transition. The back key asks for confirmation only when the back
 * stack is empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using SylaTia.ViewModels;
using SylaTia.Services;
using SylaTia.Utils;
using SylaTia.Views;

namespace SylaTia
{
    public partial class MainPage : PhoneApplicationPage
    {
        private MainView m_MainView;
        private LoginView m_LoginView;

        public MainPage()
        {
            InitializeComponent();
            // Both views start collapsed inside grdRoot, and MainPage_Loaded decides which one
            // becomes visible.
            m_MainView = new MainView(this);
            m_MainView.Visibility = Visibility.Collapsed;
            grdRoot.Children.Add(m_MainView);

            m_LoginView = new LoginView();
            m_LoginView.Visibility = Visibility.Collapsed;
            m_LoginView.LoggedIn += new EventHandler(m_LoginView_LoggedIn);
            grdRoot.Children.Add(m_LoginView);

            Loaded += new RoutedEventHandler(MainPage_Loaded);
            BackKeyPress += new EventHandler<System.ComponentModel.CancelEventArgs>(MainPage_BackKeyPress);
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            bool Login = false;
            if (this.NavigationContext.QueryString.ContainsKey("login"))
            {
                // TryParse leaves Login false for a missing or unparsable value, so only a value
                // that parses as true takes the logout path.
                bool.TryParse(this.NavigationContext.QueryString["login"], out Login);
            }
            if (Login)
            {
                DBSDataServices.Instance.Logout();
                TimelineViewModel.ClearInstance();
                this.NavigationService.ClearNavigationHistory();
            }

            base.OnNavigatedTo(e);
        }

        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (!DBSDataServices.Instance.IsAuthenticated)
            {
                ShowLoginView();
            }
            else
            {
                ShowMainView();
                var QueryStrings = this.NavigationContext.QueryString;
                if (QueryStrings.ContainsKey("FileId"))
                {
                    var FileId = QueryStrings["FileId"];
                    // FileId is removed before navigating, so a later Loaded on this page does not
                    // open the new-saying page a second time.
                    QueryStrings.Remove("FileId");
                    this.NavigationService.Navigate(PagesUriHelper.GetNewSayingPageFromSharePhoto(FileId));
                }
            }
        }

        private void MainPage_BackKeyPress(object sender, CancelEventArgs e)
        {
            // Back is cancelled by default. It proceeds only when the back stack is empty and the
            // user confirms with OK; with a non-empty back stack the press is simply swallowed.
            e.Cancel = true;
            if (this.NavigationService.BackStack.Count() == 0)
            {
                if (MessageBox.Show("确定退出豆瓣说吗？", "豆瓣说", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    e.Cancel = false;
                }
            }
        }

        private void m_LoginView_LoggedIn(object sender, EventArgs e)
        {
            // Overwrites the login query value so that the check in OnNavigatedTo reads false
            // rather than true.
            this.NavigationContext.QueryString["login"] = "false";
            var ForwardOutTransition = TurnstileTransitionElement("ForwardOut");
            var transitionOut = ForwardOutTransition.GetTransition(m_LoginView);
            // The main view is shown only after the login view's out transition has completed, and
            // only then does its own in transition start.
            transitionOut.Completed += (s, ee) => {
                transitionOut.Stop();
                ShowMainView();


                var ForwardInTransition = TurnstileTransitionElement("ForwardIn");
                var transitionIn = ForwardInTransition.GetTransition(m_MainView);
                transitionIn.Completed += (ss, eee) =>
                {
                    transitionIn.Stop();
                };
                transitionIn.Begin();
            };
            transitionOut.Begin();
        }

        private void ShowLoginView()
        {
            this.m_LoginView.Visibility = Visibility.Visible;
            // The login view supplies its own application bar, while ShowMainView sets the page
            // bar to null.
            this.ApplicationBar = m_LoginView.ApplicationBar;
            this.m_MainView.Hide();
        }

        private void ShowMainView()
        {
            this.m_LoginView.Visibility = Visibility.Collapsed;
            this.ApplicationBar = null;
            this.m_MainView.Show();
        }

        private TurnstileTransition TurnstileTransitionElement(string mode)
        {
            // mode must match a TurnstileTransitionMode member name exactly, because ignoreCase is
            // false; any other string makes Enum.Parse throw.
            TurnstileTransitionMode transitionMode = (TurnstileTransitionMode)Enum.Parse(typeof(TurnstileTransitionMode), mode, false);
            return new TurnstileTransition { Mode = transitionMode }; ;
        }
    }
}
