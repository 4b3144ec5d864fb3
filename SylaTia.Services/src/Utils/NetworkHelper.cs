namespace SylaTia.Utils
{
    /// <summary>
    /// The phone app adds IsZuneConnected in its own part of this class.
    /// </summary>
    public static partial class NetworkHelper
    {
        public static bool IsConnected
        {
            get { return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable(); }
        }
    }
}
