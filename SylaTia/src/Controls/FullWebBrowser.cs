/*
 * Wraps the phone's WebBrowser and keeps its own list of the addresses it has shown, because the
 * phone's browser control keeps no history that code can use. Every completed navigation to an
 * address other than the current entry drops the entries after the current one and appends the
 * new address, so going back and then following a link works as in a desktop browser.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace SylaTia.Controls
{
    public class FullWebBrowser : UserControl, INotifyPropertyChanged
    {
        #region Fields

        private Microsoft.Phone.Controls.WebBrowser m_WebBrowser;
        /// <summary>
        /// The addresses shown, oldest first.
        /// </summary>
        private List<Uri> m_History = new List<Uri>();
        /// <summary>
        /// Index in m_History of the address shown now, or -1 before the first page.
        /// </summary>
        private int m_CurrentIndex = -1;
        private bool m_CanNavigateBack;
        private bool m_IsWebBrowserLoaded;
        /// <summary>
        /// An address asked for before the browser was in the visual tree, where it cannot
        /// navigate yet.
        /// </summary>
        private Uri m_PendingUri;

        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public FullWebBrowser()
        {
            m_WebBrowser = new Microsoft.Phone.Controls.WebBrowser();
            m_WebBrowser.Loaded += new RoutedEventHandler(m_WebBrowser_Loaded);
            m_WebBrowser.Unloaded += new RoutedEventHandler(m_WebBrowser_Unloaded);
            m_WebBrowser.Navigated += new EventHandler<NavigationEventArgs>(m_WebBrowser_Navigated);
            Content = m_WebBrowser;
        }

        #region Properties

        /// <summary>
        /// True when there is an address before the current one.
        /// </summary>
        public bool CanNavigateBack
        {
            get { return m_CanNavigateBack; }
            private set
            {
                if (m_CanNavigateBack != value)
                {
                    m_CanNavigateBack = value;
                    OnPropertyChanged("CanNavigateBack");
                }
            }
        }

        #endregion

        #region Navigation

        public void Navigate(string url)
        {
            NavigateTo(new Uri(url, UriKind.RelativeOrAbsolute));
        }

        public void NavigateBack()
        {
            if (m_CurrentIndex > 0)
            {
                m_CurrentIndex--;
                CanNavigateBack = m_CurrentIndex > 0;
                NavigateTo(m_History[m_CurrentIndex]);
            }
        }

        public void NavigateForward()
        {
            if (m_CurrentIndex < m_History.Count - 1)
            {
                m_CurrentIndex++;
                CanNavigateBack = m_CurrentIndex > 0;
                NavigateTo(m_History[m_CurrentIndex]);
            }
        }

        private void NavigateTo(Uri uri)
        {
            if (m_IsWebBrowserLoaded)
            {
                m_WebBrowser.Navigate(uri);
            }
            else
            {
                m_PendingUri = uri;
            }
        }

        private void m_WebBrowser_Loaded(object sender, RoutedEventArgs e)
        {
            m_IsWebBrowserLoaded = true;
            if (m_PendingUri != null)
            {
                Uri uri = m_PendingUri;
                m_PendingUri = null;
                m_WebBrowser.Navigate(uri);
            }
        }

        private void m_WebBrowser_Unloaded(object sender, RoutedEventArgs e)
        {
            m_IsWebBrowserLoaded = false;
        }

        private void m_WebBrowser_Navigated(object sender, NavigationEventArgs e)
        {
            // Going back or forward, or reloading, arrives at the current entry, which stays as it
            // is.
            if (e.Uri == null || (m_CurrentIndex >= 0 && m_History[m_CurrentIndex] == e.Uri))
            {
                return;
            }

            m_History.RemoveRange(m_CurrentIndex + 1, m_History.Count - m_CurrentIndex - 1);
            m_History.Add(e.Uri);
            m_CurrentIndex = m_History.Count - 1;
            CanNavigateBack = m_CurrentIndex > 0;
        }

        #endregion

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
