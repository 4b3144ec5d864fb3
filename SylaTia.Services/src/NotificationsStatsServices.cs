/*
 * Polls the notification stats endpoint on a DispatcherTimer and raises NewNotification with each
 * deserialized result. The constructor fetches once immediately, then starts the timer with the
 * interval chosen in ApplicationConfiguration. That setting is read only in ReloadIntervalSetting,
 * so it must be called again after the setting changes. A flag keeps at most one request in
 * flight, and Dispose detaches the timer and all subscribers.
 */
using System;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Json;
using System.Windows.Threading;
using SylaTia.Models;
using SylaTia.Utils;

namespace SylaTia.Services
{
    public class NotificationsStatsServices : IDisposable
    {
	    #region prop
		
		private Token m_Token;
        public event EventHandler<NotifEventArgs> NewNotification;
		private DispatcherTimer m_NotificationRefreshTimer;
        /// <summary>
        /// Set while a request is outstanding, so ticks that arrive meanwhile skip the request. It
        /// is cleared in the response callback whether the request failed or not, and when starting
        /// the request throws.
        /// </summary>
        private bool m_IsLoadingNotificationStat = false;

        /// <summary>
        /// Kept so Dispose can remove the exact delegate that was added to Tick.
        /// </summary>
        private EventHandler m_TimerTickEventHandler; 

		#endregion
        #region ctor

        /// <summary>
        /// create notification service
        /// </summary>
        /// <param name="token">garmelia token</param>
        public NotificationsStatsServices(Token token)
        {
            m_Token = token;
            m_TimerTickEventHandler = new EventHandler(m_NotificationRefreshTimer_Tick);
            m_NotificationRefreshTimer = new DispatcherTimer();
            m_NotificationRefreshTimer.Tick += m_TimerTickEventHandler;
            // Calling the handler directly gives a first fetch without waiting a full interval.
            m_NotificationRefreshTimer_Tick(null, null);

            // reload interval
            this.ReloadIntervalSetting();
        }

        #endregion

        #region method

        public void ReloadIntervalSetting()
        {
            TimeSpan interval;

            var index = ApplicationConfiguration.Instance.NotificationInterval;
						
			// Maps the setting index to an interval: 0 is 30 seconds, 1 is 2 minutes and 2 is 5
			// minutes. 3 is the longest interval the timer takes (about 24 days), so polling
			// effectively stops. Any other value falls back to 5 minutes.
			switch(index)
			{
                case 0:
                    interval = new TimeSpan(0,0,30); // 30 seconds 
                    break;
                case 1:
                    interval = new TimeSpan(0, 2, 0);
                    break;
                case 2:
					interval = new TimeSpan(0,5,0); // 5 minutes
					break;
                case 3:
                    interval = TimeSpan.FromMilliseconds(int.MaxValue); // frozen
                    break;
				default:
					interval = new TimeSpan(0,5,0);
					break;
			}
			
            // Stopping before changing the interval restarts the countdown from the new value.
            m_NotificationRefreshTimer.Stop();
            m_NotificationRefreshTimer.Interval = interval;
            m_NotificationRefreshTimer.Start();
        }

        void m_NotificationRefreshTimer_Tick(object sender, EventArgs e)
        {
            // Exceptions while building or starting the request are caught and dropped, so a
            // failing tick never escapes the timer.
            try
            {
                var client = HttpHelper.CreateHttpRequest(GarmeliaAPI.NotificationsStats, HttpMethod.Get,
                    m_Token.ToHttpHeaders());
                if (!m_IsLoadingNotificationStat)
                {
                    m_IsLoadingNotificationStat = true;
                    client.BeginRequest((s, args) =>
                    {
                        m_IsLoadingNotificationStat = false;
                        if (args.Error == null)
                        {
                            var notif = JsonSerializerHelper.Deserialize<NotificationsStats>(args.Result);
                            var evts = new NotifEventArgs()
                            {
                                NotificationStats = notif,
                            };
                            // Raised with a null sender; handlers read the stats from the event
                            // args.
                            if (NewNotification != null)
                                NewNotification(null, evts);
                        }
                    });
                }
                
            }
            catch
            {
                m_IsLoadingNotificationStat = false;
            }
        }

        private void LoadNotificationStat()
        {
        }

        public void Dispose()
        {
            NewNotification = null;
            m_NotificationRefreshTimer.Stop();
            m_NotificationRefreshTimer.Tick -= m_TimerTickEventHandler;
        }
        #endregion

    }
}
