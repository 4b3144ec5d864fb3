// Stands in for the Windows Phone 7.1 platform's API (System.Windows): only the members that the
// models, services and view models call.
using System;

namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2
    }

    public static class MessageBox
    {
        /// <summary>
        /// Nobody can press OK here: the text goes to standard error and the answer is OK.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText)
        {
            Console.Error.WriteLine(messageBoxText);
            return MessageBoxResult.OK;
        }
    }
}

namespace System.Windows.Documents
{
    /// <summary>
    /// The type of TimelineDetailViewModel.InlineText; nothing calls a member of it.
    /// </summary>
    public class InlineCollection
    {
    }
}

namespace System.Windows.Media.Imaging
{
    /// <summary>
    /// Keeps the bytes it is given; there is no decoder here.
    /// </summary>
    public class BitmapImage
    {
        public byte[] Bytes { get; private set; }

        public void SetSource(System.IO.Stream streamSource)
        {
            var memory = new System.IO.MemoryStream();
            streamSource.CopyTo(memory);
            Bytes = memory.ToArray();
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public enum SupportedPageOrientation
    {
        Portrait = 1,
        Landscape = 2,
        PortraitOrLandscape = 3
    }
}

namespace System.Net
{
    /// <summary>
    /// Hands on to System.Net.WebUtility.
    /// </summary>
    public static class HttpUtility
    {
        public static string HtmlDecode(string html)
        {
            return WebUtility.HtmlDecode(html);
        }

        public static string UrlEncode(string url)
        {
            return WebUtility.UrlEncode(url);
        }

        public static string UrlDecode(string url)
        {
            return WebUtility.UrlDecode(url);
        }
    }
}
