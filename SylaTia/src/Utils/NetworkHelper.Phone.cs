/*
 * The phone-only part of NetworkHelper.
 */
using Microsoft.Phone.Net.NetworkInformation;

namespace SylaTia.Utils
{
    public static partial class NetworkHelper
    {
        #region Tethering

        /// <summary>
        /// True while the phone is tethered to the desktop sync software, which it reports as an
        /// Ethernet connection. Photo tasks cannot run then. Reading the interface type may block
        /// for a moment.
        /// </summary>
        public static bool IsZuneConnected
        {
            get { return NetworkInterface.NetworkInterfaceType == NetworkInterfaceType.Ethernet; }
        }

        #endregion
    }
}
