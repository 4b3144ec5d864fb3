/*
 * Keeps an in-memory ObservableCollection of items and mirrors it to one JSON file in the
 * application's isolated storage. Callers change Items, then call Commit to write the whole
 * collection over the file, or Rollback to replace Items with what the file holds. With an empty
 * file name both operations do nothing, so the store lives only in memory.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.Serialization.Json;
using SylaTia.Models;
using SylaTia.Utils;

namespace SylaTia.Services
{
    /// <summary>
    /// Use JSON to store the items in Isolated Storage.
    /// </summary>
    /// <typeparam name="T">data type</typeparam>
    public class JsonDataStore<T> : IDataStore<T>
    {
        #region prop

        private string m_FileName;
        /// <summary>
        /// The same collection instance lasts for the store's whole life. Loading clears and
        /// refills it rather than replacing it, so anything bound to it sees the changes.
        /// </summary>
        public ObservableCollection<T> Items { get; protected set; }

        #endregion

        #region ctor

        /// <summary>
        /// An empty name makes Commit and LoadItemsFromIsolatedStorage return at once.
        /// </summary>
        public JsonDataStore() : this(string.Empty) { }

        /// <summary>
        /// Create
        /// </summary>
        /// <param name="fileName">the file name under IsolatedStorage</param>
        public JsonDataStore(string fileName)
        {
            this.m_FileName = fileName;
            Items = new ObservableCollection<T>();
        }

        #endregion

        #region impl IDataStore

        /// <summary>
        /// Unsaved changes are discarded only when the file exists. If it does not, Items is left
        /// as it is.
        /// </summary>
        public void Rollback()
        {
            LoadItemsFromIsolatedStorage();
        }

        public void Commit()
        {
            if (string.IsNullOrEmpty(this.m_FileName)) { return; }
            using (var isoStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // FileMode.Create truncates an existing file, so each commit replaces the previous
                // contents instead of appending to them.
                using (var userFileStream = isoStore.OpenFile(this.m_FileName, FileMode.Create))
                {
                    DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ObservableCollection<T>));
                    serializer.WriteObject(userFileStream, Items);
                }
            }
        }
        #endregion

        #region load

        /// <summary>
        /// load items from isolatedStorage
        /// </summary>
        public void LoadItemsFromIsolatedStorage()
        {
            if (string.IsNullOrEmpty(m_FileName))
            {
                return;
            }

            using (var isoStore = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (isoStore.FileExists(m_FileName))
                {
                    using (var userFileStream = isoStore.OpenFile(m_FileName, FileMode.Open))
                    {
                        // clear items
                        Items.Clear();

                        DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(ObservableCollection<T>));
                        var storedItems = (ObservableCollection<T>)serializer.ReadObject(userFileStream);
                        storedItems.ForEach(Items.Add);
                    }
                }
            }
        }

        #endregion
    }
}
