// Stands in for the Windows Phone 7.1 platform's API (System.Windows.Data.CollectionViewSource and
// System.ComponentModel.ICollectionView): View lists the Source items that Filter accepts.
using System;
using System.Collections;
using System.Collections.Generic;

namespace System.ComponentModel
{
    /// <summary>
    /// The platform's ICollectionView also has current-item, sorting, grouping and filter members;
    /// this one has only enumeration and Refresh.
    /// </summary>
    public interface ICollectionView : IEnumerable
    {
        void Refresh();
    }
}

namespace System.Windows.Data
{
    public delegate void FilterEventHandler(object sender, FilterEventArgs e);

    public class FilterEventArgs : EventArgs
    {
        public FilterEventArgs(object item)
        {
            Item = item;
            Accepted = true;
        }

        public object Item { get; private set; }

        public bool Accepted { get; set; }
    }

    public class CollectionViewSource
    {
        private readonly FilteredView m_View;

        public CollectionViewSource()
        {
            m_View = new FilteredView(this);
        }

        public object Source { get; set; }

        public System.ComponentModel.ICollectionView View
        {
            get { return m_View; }
        }

        public event FilterEventHandler Filter;

        private class FilteredView : System.ComponentModel.ICollectionView
        {
            private readonly CollectionViewSource m_Owner;

            public FilteredView(CollectionViewSource owner)
            {
                m_Owner = owner;
            }

            /// <summary>
            /// The view is worked out anew each time it is listed, so Refresh has nothing to keep.
            /// </summary>
            public void Refresh()
            {
            }

            /// <summary>
            /// Filter runs on every enumeration here; the platform's view applies it on building or
            /// Refresh and lists the kept result.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                var items = new List<object>();
                var source = m_Owner.Source as IEnumerable;
                if (source != null)
                {
                    foreach (var item in source)
                    {
                        var args = new FilterEventArgs(item);
                        if (m_Owner.Filter != null)
                        {
                            m_Owner.Filter(m_Owner, args);
                        }
                        if (args.Accepted)
                        {
                            items.Add(item);
                        }
                    }
                }
                return items.GetEnumerator();
            }
        }
    }
}
