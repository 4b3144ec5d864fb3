/*
 * Hosts an in-app browser page that opens the url passed in its query string. Its app bar buttons
 * go back in the page history or reopen the same address in the phone's browser. The back button
 * follows the browser control's CanNavigateBack through its PropertyChanged event.
 */
using System;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using SylaTia.Utils;
using System.ComponentModel;
using Microsoft.Phone.Tasks;

namespace SylaTia.Views
{
  public partial class WebBrowserPage : PhoneApplicationPage
  {
    string m_UrlString;
    ApplicationBarIconButton m_BackwardAppButton;
    public WebBrowserPage()
    {
      InitializeComponent();
      m_BackwardAppButton = this.CreateApplicationBarIconButton("后退", "/icons/appbar.back.rest.png", appbtnBackward_Click);
      this.CreateApplicationBarIconButton("使用IE打开", "/icons/appbar.ie.rest.png", appbtnOpenIE_Click);
      // Starts disabled because no page has loaded yet, and ctlWebBrowser_PropertyChanged turns it
      // on once there is history.
      m_BackwardAppButton.IsEnabled = false;
      ctlWebBrowser.PropertyChanged += new PropertyChangedEventHandler(ctlWebBrowser_PropertyChanged);
      Loaded += new RoutedEventHandler(WebBrowserPage_Loaded);
    }



    void WebBrowserPage_Loaded(object sender, RoutedEventArgs e)
    {
      // Loaded runs again on return from the phone's browser, where the page the user reached stays.
      if (m_UrlString != null)
      {
        return;
      }
      // A missing or empty url leaves nothing to show, so the page returns straight to the
      // previous page.
      if (NavigationContext.QueryString.ContainsKey("url"))
      {
        m_UrlString = System.Net.HttpUtility.UrlDecode(NavigationContext.QueryString["url"]);
        if (string.IsNullOrEmpty(m_UrlString))
        {
          NavigationService.GoBack();
          return;
        }
      }
      else 
      {
        NavigationService.GoBack();
        return;
      }
      ctlWebBrowser.Navigate(m_UrlString);
    }

    private void appbtnBackward_Click(object sender, EventArgs e)
    {
      ctlWebBrowser.NavigateBack();
    }

    private void appbtnForward_Click(object sender, EventArgs e)
    {
      ctlWebBrowser.NavigateForward();
    }

    private void appbtnShared_Click(object sender, EventArgs e)
    {

    }

    private void appbtnOpenIE_Click(object sender, EventArgs e)
    {
      WebBrowserTask wbt = new WebBrowserTask();
      // Uses the url as decoded on Loaded, and RelativeOrAbsolute accepts it whether or not it is
      // absolute.
      wbt.Uri = new Uri(m_UrlString, UriKind.RelativeOrAbsolute);
      wbt.Show();
    }

    void ctlWebBrowser_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if (e.PropertyName == "CanNavigateBack")
      {
        m_BackwardAppButton.IsEnabled = ctlWebBrowser.CanNavigateBack;
      }
    }
  }
}
