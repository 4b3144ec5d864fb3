using System.Collections.ObjectModel;
using System.Linq;
namespace SylaTia.Services {
    public interface IDataStore<T> {
        ObservableCollection<T> Items { get; }

        /// <summary>
        /// Reload all items from isolated storage
        /// </summary>
        void Rollback();

        /// <summary>
        /// Commit all modifications to isolated storage
        /// </summary>
        void Commit();
    }
}
