/*
 * Builds the relative URIs that pages navigate to, putting each page's arguments into its query
 * string. The shorter overloads delegate to the more general forms, so default values are filled
 * in one place.
 */
using System;
using System.Net;
using SylaTia.Utils;


namespace SylaTia.Views
{
    public class PagesUriHelper
    {
        public static Uri GetLoginPage()
        {
            return new Uri("/MainPage.xaml?login=true", UriKind.RelativeOrAbsolute);
        }

        public static Uri GetTimelinePage()
        {
            return new Uri("/Views/TimelinePage.xaml", UriKind.RelativeOrAbsolute);
        }

        public static Uri GetNewSayingPage()
        {
            // The default form uses type EmptySaying and refId 0, with uid, screen name and title
            // left empty.
            return GetNewSayingPage((byte)NewStatusPageNavigationType.EmptySaying, 0);
        }

        public static Uri GetNewSayingPage(byte type, ulong refId)
        {
            return GetNewSayingPage(type, refId, "", "", ""); 
        }

        public static Uri GetNewSayingPageFromSharePhoto(string fileId)
        {
            // Type and refid are fixed in the string, and only the file id is URL-encoded.
            string uriString = string.Format("/Views/NewSayingPage.xaml?type=5&refid=0&fileid={0}", HttpUtility.UrlEncode(fileId));
            return new Uri(uriString, UriKind.RelativeOrAbsolute);
        }

        public static Uri GetNewSayingPage(byte type, ulong refId, string uid, string screenName, string title)
        {
            // The numbers are inserted unencoded. The three strings are URL-encoded so that
            // spaces, ampersands or equals signs in them cannot break the query. The query puts
            // title before screenname, which is the reverse of the parameter order.
            return new Uri(string.Format("/Views/NewSayingPage.xaml?type={0}&refid={1}&uid={2}&title={3}&screenname={4}", type.ToString(), refId.ToString(), HttpUtility.UrlEncode(uid), HttpUtility.UrlEncode(title), HttpUtility.UrlEncode(screenName)), UriKind.RelativeOrAbsolute);
        }

        public static Uri GetPeoplePage()
        {
            return new Uri("/Views/PeoplePage.xaml", UriKind.RelativeOrAbsolute);
        }

        public static Uri GetPeoplePage(ulong uid)
        {
            return GetPeoplePage(uid.ToString());
        }

        public static Uri GetPeoplePage(string uid)
        {
            // The string uid is appended as given, without encoding.
            return new Uri("/Views/PeoplePage.xaml?uid=" + uid, UriKind.RelativeOrAbsolute);
        }

        public static Uri GetSettingPage()
        {
            return new Uri("/Views/SettingPage.xaml", UriKind.RelativeOrAbsolute);
        }

        public static Uri GetMentionPage(int selectIndex)
        {
            return new Uri("/Views/MentionPage.xaml?index=" + selectIndex.ToString(), UriKind.RelativeOrAbsolute);
        }

        public static Uri GetTimelineDetailPage(string categoryName, ulong id)
        {
            // categoryName is inserted unencoded, so it must not contain query delimiters.
            string url = string.Format("/Views/TimelineDetailPage.xaml?categoryname={0}&id={1}", categoryName, id.ToString());
            return new Uri(url, UriKind.RelativeOrAbsolute);
        }

        public static Uri GetWebBrowserPage(string url)
        {
            // The whole target URL is encoded so that its own "?" and "&" stay inside the url
            // value rather than splitting this page's query.
            url = HttpUtility.UrlEncode(url);
            string urlString = string.Format("/Views/WebBrowserPage.xaml?url={0}", url);
            return new Uri(urlString, UriKind.RelativeOrAbsolute);
        }

        public static Uri GetPhotoAlbumPage(string type, string albumOrPhotoId)
        {
            // Neither argument is encoded.
            return new Uri(string.Format("/Views/PhotoAlbumPage.xaml?type={0}&albumorphotoid={1}", type, albumOrPhotoId), UriKind.RelativeOrAbsolute);
        }
    }
}
