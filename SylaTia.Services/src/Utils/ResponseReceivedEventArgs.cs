using System;
using System.Windows.Media.Imaging;
using SylaTia.Models;

namespace SylaTia.Utils
{
    public class ResponseReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// The body of a 2xx reply
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        /// Set when the request failed; Result is then null
        /// </summary>
        public Error Error { get; set; }
    }

    public class ResponseReceivedImageEventArgs : ResponseReceivedEventArgs
    {
        public BitmapImage BitmapImage { get; set; }
    }
}
