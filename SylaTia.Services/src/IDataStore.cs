using System.Collections.ObjectModel;
using System.Linq;

namespace SylaTia.Services
{
    /// <summary>
    /// Define interfaces for save load and clear
    /// </summary>
    public interface IDataStore<T>
    {
        ObservableCollection<T> Items { get; }

        /// <summary>
        /// Roll back to the prevous state
        /// </summary>
        void Rollback();

        /// <summary>
        /// Commit the change of the items
        /// </summary>
        void Commit();
    }
}
