namespace SylaTia.Services
{
    /// <summary>
    /// Define interfaces for save load and clear
    /// </summary>
    public interface IDataStore<T>
    {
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
