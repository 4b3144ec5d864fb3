/*
 * Holds the app-wide timeline state as a single instance created lazily. The private constructor
 * builds four category columns, each a TimelineCategoryViewModel. It also subscribes to the
 * notification-stats service, so NewNotif holds the stats from the most recent event.
 * ClearInstance removes that subscription and drops the instance, and the next Instance access
 * builds fresh columns. ReloadIntervalSetting forwards to the notification service;
 * SettingViewModel calls it when the interval changes.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using SylaTia.Models;
using SylaTia.Services;

namespace SylaTia.ViewModels
{
    public class TimelineViewModel : INotifyPropertyChanged
    {
        #region Static members

        private static TimelineViewModel m_Instance;

        #endregion

        #region Private Fields

        private NotificationsStatsServices m_NotificationsStatsServices;
        private int m_SelectedColumnIndex;
        private NotificationsStats m_NewNotif;

        #endregion

        #region Public Property

        public static TimelineViewModel Instance
        {
            get
            {
                // Created on first access; after ClearInstance, the next access builds a new
                // instance.
                if (m_Instance == null)
                {
                    m_Instance = new TimelineViewModel();
                }

                return m_Instance;
            }
        }

        public ObservableCollection<TimelineCategoryViewModel> Categories
        {
            get;
            private set;
        }

        public int SelectedColumnIndex
        {
            get
            {
                return m_SelectedColumnIndex;
            }
            set
            {
                m_SelectedColumnIndex = value;
                OnPropertyChanged("SelectedColumnIndex");
            }
        }

        public NotificationsStats NewNotif
        {
            get
            {
                return m_NewNotif;
            }
            set
            {
                m_NewNotif = value;
                OnPropertyChanged("NewNotif");
            }
        }
        #endregion

        #region Constructor

        private TimelineViewModel()
        {
            // The first column passes an empty category name and the others pass their category
            // keys. Each constructor fetches the timeline services for its category.
            Categories = new ObservableCollection<TimelineCategoryViewModel> 
            {
                new TimelineCategoryViewModel("全部", ""),
                new TimelineCategoryViewModel("文章", "article"),
                new TimelineCategoryViewModel("图片", "photo"),
                new TimelineCategoryViewModel("书影音", "culture")
            };

            m_NotificationsStatsServices = DBSDataServices.Instance.GetNotificationsStatsServices();
            m_NotificationsStatsServices.NewNotification += new System.EventHandler<NotifEventArgs>(m_NotificationsStatsServices_NewNotification);
            // Starts with an empty stats object so bindings have a value before the first event
            // arrives.
            NewNotif = new NotificationsStats();
        }

        #endregion

        #region Constructor

        void m_NotificationsStatsServices_NewNotification(object sender, NotifEventArgs e)
        {
            NewNotif = e.NotificationStats;
        }

        public static void ClearInstance()
        {
            // A new delegate with the same target and method removes the earlier subscription.
            // Without this step, the service's event would keep a reference to the old instance
            // and keep updating its NewNotif.
            m_Instance.m_NotificationsStatsServices.NewNotification -= new System.EventHandler<NotifEventArgs>(m_Instance.m_NotificationsStatsServices_NewNotification);

            m_Instance = null; //先注销事件再去掉实例
        }

        #endregion

        public void ReloadIntervalSetting()
        {
            m_NotificationsStatsServices.ReloadIntervalSetting();
        }

        #region ViewModelBase

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
