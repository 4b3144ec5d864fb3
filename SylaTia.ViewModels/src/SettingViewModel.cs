/*
 * Exposes notification settings for binding, reading and writing them straight through
 * ApplicationConfiguration.Instance rather than keeping its own copies. Changing the interval also
 * makes the shared TimelineViewModel reload its interval setting. Toggling the sound raises change
 * events for both the flag and its display text.
 */
using System.ComponentModel;
using SylaTia.Services;

namespace SylaTia.ViewModels
{
    public class SettingViewModel : INotifyPropertyChanged
    {
        #region Public Property

        public string[] NotificationIntervalArray
        {
            get
            {
                return m_NotificationIntervalArray;
            }
        }

        public int NotificationInterval
        {
            get
            {
                return ApplicationConfiguration.Instance.NotificationInterval;
            }
            set
            {
                ApplicationConfiguration.Instance.NotificationInterval = value;
                // Goes through the singleton so the notification service rereads the stored
                // interval now.
                TimelineViewModel.Instance.ReloadIntervalSetting();
                OnPropertyChanged("NotificationInterval");
            }
        }

        public string IsNotificationSoundText
        {
            get
            {
                // Picks one of two fixed display labels, the off label when IsNotificationSound is
                // false.
                return IsNotificationSound == false ? "已关闭" : "已开启";
            }
        }

        public bool IsNotificationSound
        {
            get
            {
                return ApplicationConfiguration.Instance.IsNotificationSound;
            }
            set
            {
                ApplicationConfiguration.Instance.IsNotificationSound = value;
                OnPropertyChanged("IsNotificationSound");
                // The text is derived from IsNotificationSound, so it needs its own notification
                // for bound labels to update.
                OnPropertyChanged("IsNotificationSoundText");
            }
        }

        #endregion

        #region Constructor

        public SettingViewModel()
        {
        }

        #endregion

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
        /// <summary>
        /// Four display labels for the interval choices; the last one is the off choice.
        /// </summary>
        private string[] m_NotificationIntervalArray = new string[] { "半分钟", "2分钟", "5分钟", "关闭" };

    }
}
