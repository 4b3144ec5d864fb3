/*
 * Holds the API key pair and the user's settings, reading and writing the settings through the
 * application's IsolatedStorageSettings. One shared instance is created on first use of Instance.
 * Each setting property returns the stored value or its default. Every assignment updates the
 * dictionary and saves it straight away.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Controls;


namespace SylaTia.Services
{
    public class ApplicationConfiguration
    {
        #region Static 
        /// <summary>
        /// Read by GarmeliaAPI when that class initializes its photo URLs, so the value at that
        /// moment is the one built into them.
        /// </summary>
        public static string GarmeliaAPIKey = "YOUR_API_KEY";
        public static string GarmeliaAPISecretKey = "YOUR_API_SECRET";
        /// <summary>
        /// Scheme and host that take the place of the API's own in GarmeliaAPI, such as
        /// http://127.0.0.1:5080; null keeps the API's. Read from GARMELIA_SERVER off the phone.
        /// </summary>
#if WINDOWS_PHONE
        public static string GarmeliaServer = null;
#else
        public static string GarmeliaServer = Environment.GetEnvironmentVariable("GARMELIA_SERVER");
#endif

       

        #endregion

        #region Instance

        #region Key declare

        const string NotificationIntervalKeyName = "NotificationInterval";
        /// <summary>
        /// Index into the interval table of NotificationsStatsServices; 2 selects 5 minutes.
        /// </summary>
        const int NotificationIntervalDefault = 2;

        const string IsNotificationSoundKeyName = "IsNotificationSound";
        const bool IsNotificationSoundDefault = false;

        const string LockedOrientationsKeyName = "IsLockOrientations";
        /// <summary>
        /// The orientations the photo pages allow, kept under the key IsLockOrientations. The default
        /// allows both portrait and landscape.
        /// </summary>
        const SupportedPageOrientation LockedOrientationsDefault = SupportedPageOrientation.PortraitOrLandscape;

        #endregion

        private static ApplicationConfiguration m_Instance;
        public static ApplicationConfiguration Instance
        {
            get
            {
                if (m_Instance == null)
                {
                    m_Instance = new ApplicationConfiguration();
                }
                return m_Instance;
            }
        }

        private IsolatedStorageSettings m_IsolatedStoreSettings;


        /// <summary>
        /// Stored as an index, not a time span. Only 0 to 3 have distinct meanings, and any other
        /// value gets the same 5 minutes as 2.
        /// </summary>
        public int NotificationInterval
        {
            get
            {
                return GetValueOrDefault(NotificationIntervalKeyName, NotificationIntervalDefault);
            }
            set
            {
                AddOrUpdateValue(NotificationIntervalKeyName, value);
                Save();
            }
        }

        public bool IsNotificationSound
        {
            get
            {
                return GetValueOrDefault(IsNotificationSoundKeyName, IsNotificationSoundDefault);

            }
            set
            {
                AddOrUpdateValue(IsNotificationSoundKeyName, value);
                Save();
            }
        }

        public SupportedPageOrientation LockedOrientations
        {
            get
            {
                return GetValueOrDefault(LockedOrientationsKeyName, LockedOrientationsDefault);
            }
            set
            {
                AddOrUpdateValue(LockedOrientationsKeyName, value);
                Save();
            }
        }

        #region constructor
        private ApplicationConfiguration()
        {
            try
            {
                // If this throws, the exception is dropped and the field stays null.
                this.m_IsolatedStoreSettings = IsolatedStorageSettings.ApplicationSettings;
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Isolated Store Utils

        /// <summary>
        /// Casts the stored object to the requested type, so a value saved under the key with a
        /// different type throws InvalidCastException. A missing key returns defaultValue without
        /// storing it.
        /// </summary>
        private valueType GetValueOrDefault<valueType>(string Key, valueType defaultValue)
        {
            valueType value;

            if (this.m_IsolatedStoreSettings.Contains(Key))
            {
                value = (valueType)this.m_IsolatedStoreSettings[Key];
            }
            else
            {
                value = defaultValue;
            }
            return value;
           
        }

        /// <summary>
        /// Returns true when it wrote the key, either by adding it or by replacing a value that
        /// compared unequal.
        /// </summary>
        private bool AddOrUpdateValue(string Key, object value)
        {
            bool valueChanged = false;

            // If the key exists
            if (this.m_IsolatedStoreSettings.Contains(Key))
            {
                // If the value has changed
                if (this.m_IsolatedStoreSettings[Key] != value)
                {
                    // Store the new value
                    this.m_IsolatedStoreSettings[Key] = value;
                    valueChanged = true;
                }
            }
            // Otherwise create the key.
            else
            {
                this.m_IsolatedStoreSettings.Add(Key, value);
                valueChanged = true;
            }
            return valueChanged;
        }

        /// <summary>
        /// Writes the whole settings dictionary to isolated storage. The setters call it after
        /// every change.
        /// </summary>
        private void Save()
        {
            this.m_IsolatedStoreSettings.Save();
        }
		#endregion
		#endregion
    }
}
