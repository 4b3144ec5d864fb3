/*
 * Base for pivot tabs. It holds a header string given once to the constructor, which only this
 * class can change through the private setter. It also exposes a protected OnPropertyChanged that
 * subclasses use to raise their own change events.
 */
using System.ComponentModel;

namespace SylaTia.ViewModels
{
    public abstract class PivotItemViewModel : INotifyPropertyChanged
    {
        private string m_Header;
        public string Header
        {
            get { return m_Header; }
            private set
            {
                m_Header = value;
                this.OnPropertyChanged("Header");
            }
        }

        public PivotItemViewModel(string header)
        {
            this.Header = header;
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
