/*
 * Backs one timeline column for a category by wrapping the TimelineServices that DBSDataServices
 * returns for that category name. TimelineItems is the service's own collection. A second, short
 * list for the home page is built by watching that collection and copying in items that carry
 * media. A footer item is placed in the home-page list first, and new entries are inserted ahead
 * of it. InitializeData tries the isolated-storage cache before the network, and Refresh and More
 * set IsBusy around the service calls.
 */
using System;
using System.Collections.ObjectModel;
using SylaTia.Models;
using SylaTia.Services;
using System.Collections.Specialized;

namespace SylaTia.ViewModels
{
    public class TimelineCategoryViewModel : PivotItemViewModel
    {
        private string m_CategoryName;
        private ObservableCollection <TimelineItem> m_TimelineItems;
        private ObservableCollection<TimelineItem> m_TimelineItemsForHomePage;
        private bool m_IsBusy;
        private TimelineServices m_TimelineServices;
        /// <summary>
        /// Set once cached or loaded items are present; after that, InitializeData does nothing.
        /// </summary>
        private bool m_IsInitializedData = false;

        public string CategoryName
        {
            get
            {
                return m_CategoryName;
            }
        }
        public ObservableCollection<TimelineItem> TimelineItems
        {
            get
            {
                return m_TimelineItems;
            }
            private set
            {
                m_TimelineItems = value;
                OnPropertyChanged("TimelineItems");
            }
        }

        public ObservableCollection<TimelineItem> TimelineItemsForHomePage
        {
            get
            {
                return m_TimelineItemsForHomePage;
            }
            private set
            {
                m_TimelineItemsForHomePage = value;
                OnPropertyChanged("TimelineItemsForHomePage");
            }
        }


        public bool IsBusy
        {
            get
            {
                return m_IsBusy;
            }

            set
            {
                m_IsBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public TimelineCategoryViewModel(string header, string categoryName)
            : base(header)
        {
            m_CategoryName = categoryName;
            m_TimelineServices = DBSDataServices.Instance.GetTimelineServices(m_CategoryName);
            TimelineItemsForHomePage = new ObservableCollection<TimelineItem>
            {
                new TimelineItem { IsFooter = true },
            };
            // The service's collection is used directly, so loads, refreshes and More calls show
            // up here without copying.
            TimelineItems = m_TimelineServices.Items;

            // Subscribed after the home-page list exists, because the handler inserts into it.
            TimelineItems.CollectionChanged += new NotifyCollectionChangedEventHandler(TimelineItems_CollectionChanged);
        }

        void TimelineItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // Only additions are mirrored; removals or resets leave the home-page list as it
                // is.
                case NotifyCollectionChangedAction.Add:
                    foreach (var item in e.NewItems)//循环读出加载到的数据
                    {
                        // Checked for each item, so the list stops at 12 entries: 11 media items
                        // plus the footer. With 11 entries present, one more is inserted to reach
                        // 12, and every later item is skipped.
                        if (TimelineItemsForHomePage.Count < 12)
                        {
                            var status = item as TimelineItem;
                            // An item qualifies when its own first attachment has media, or when
                            // the status it reshares has a first attachment with media.
                            if ((status.Attachments != null && status.Attachments.Count > 0 && status.Attachments[0].Medias.Count > 0) ||
                              (status.ResharedStatus != null && status.ResharedStatus.Attachments != null && status.ResharedStatus.Attachments.Count > 0 && status.ResharedStatus.Attachments[0].Medias.Count > 0))
                            {
                                // Count - 1 is the footer's position, so the footer stays last.
                                TimelineItemsForHomePage.Insert(TimelineItemsForHomePage.Count - 1, status);//插入有图片的数项
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        public void InitializeData()
        {
            if (!m_IsInitializedData)
            {
                IsBusy = true;
                // Cached items land in TimelineItems, so the count below tells whether the cache
                // held anything.
                m_TimelineServices.LoadItemsFromIsolatedStorage();
                if (TimelineItems.Count == 0)
                {
                    // Only an empty cache leads to a network load, and IsBusy clears in its
                    // callback.
                    m_TimelineServices.Load(() => {
                        m_IsInitializedData = true;
                        IsBusy = false;
                    });
                }
                else
                {
                    m_IsInitializedData = true;
                    IsBusy = false;
                }
            }
        }

        public void Refresh()
        {
            IsBusy = true;
            m_TimelineServices.Refresh(() => { IsBusy = false; });
        }

        public void More()
        {
            IsBusy = true;
            m_TimelineServices.More(() => { IsBusy = false; });
        }
    }
}
