/*
 * Holds the state of a single-status detail page. The constructor looks up the status by id in a
 * category's cached list so something can show before Refresh fetches the full StatusPack. When a
 * status is a reshare, the page switches to the original, and Id and TimelineItem then refer to
 * the reshared status. Once a pack arrives, UpdateUIControl derives the ownership, like, reshare
 * and zero-count flags from it and the current user id. Reshare, Like, DeleteStatus and
 * DeleteComment each call the timeline service and then reload as their callbacks direct.
 */
using SylaTia.Models;
using SylaTia.Services;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;

namespace SylaTia.ViewModels
{
    public class TimelineDetailViewModel : INotifyPropertyChanged
    {
        #region Private Fields

        private TimelineItem m_TimelineItem;
        private StatusPack m_StatusPack;
        private bool m_IsResharedCountZero;
        private bool m_IsCommentCountZero;
        private bool m_IsSelfStatus;
        private bool m_HaveReshared;
        private bool m_HaveLiked;
        private bool m_IsBusy;
        private InlineCollection m_InlineText;
        /// <summary>
        /// Collapsed until a status is found in the cache or loaded, so the page body stays hidden
        /// until then.
        /// </summary>
        private Visibility m_ContentVisibility = Visibility.Collapsed;

        #endregion

        #region Public Property

        /// <summary>
        /// The id the detail calls act on. After a reshare switch it is the original status's id,
        /// not the id passed in.
        /// </summary>
        public ulong Id { get; private set; }

        /// <summary>
        /// Filled from the loaded status's ReshareId; DeleteStatus uses it when the status is not
        /// the current user's.
        /// </summary>
        public ulong ResharedId { get; private set; }

        public string CategoryName
        {
            get
            {
                return TimelineItem != null ? TimelineItem.Category : "";
            }
        }

        public TimelineItem TimelineItem
        {
            get
            {
                return m_TimelineItem;
            }
            set
            {
                m_TimelineItem = value;
                OnPropertyChanged("TimelineItem");
            }
        }

        public StatusPack StatusPack
        {
            get
            {
                return m_StatusPack;
            }
            set
            {
                m_StatusPack = value;
                OnPropertyChanged("StatusPack");
            }
        }

        public bool IsResharedCountZero
        {
            get
            {
                return m_IsResharedCountZero;
            }
            set
            {
                m_IsResharedCountZero = value;
                OnPropertyChanged("IsResharedCountZero");
            }
        }

        public bool IsCommentCountZero
        {
            get
            {
                return m_IsCommentCountZero;
            }
            set
            {
                m_IsCommentCountZero = value;
                OnPropertyChanged("IsCommentCountZero");
            }
        }

        public bool IsSelfStatus
        {
            get
            {
                return m_IsSelfStatus;
            }
            set
            {
                m_IsSelfStatus = value;
                OnPropertyChanged("IsSelfStatus");
            }
        }

        public bool HaveReshared
        {
            get
            {
                return m_HaveReshared;
            }
            set
            {
                m_HaveReshared = value;
                OnPropertyChanged("HaveReshared");
            }
        }

        public bool HaveLiked
        {
            get
            {
                return m_HaveLiked;
            }
            set
            {
                m_HaveLiked = value;
                OnPropertyChanged("HaveLiked");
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

        public InlineCollection InlineText
        {
            get
            {
                return m_InlineText;
            }
            set
            {
                m_InlineText = value;
                OnPropertyChanged("InlineText");
            }
        }

        public Visibility ContentVisibility
        {
            get { return m_ContentVisibility; }
            set
            {
                m_ContentVisibility = value;
                OnPropertyChanged("ContentVisibility");
            }
        }
        #endregion

        #region Constructor

        public TimelineDetailViewModel(string categoryName, ulong id)
        {
            Id = id;

            //获取状态列表中的状态，由TimelineViewModel传来参数，然后再由参数找到状态列表的状态，然后再加载状态的详细信息
            var timelines = DBSDataServices.Instance.GetTimelineServices(categoryName).Items;
            if (timelines.Count != 0)
            {
                // Searches the cached list one item at a time. With no match, TimelineItem stays
                // null and the content stays hidden until Refresh.
                var timelineFiltered = timelines.Where(i => i.Id == id).FirstOrDefault();
                if (timelineFiltered != null)
                {
                    // A reshare entry is replaced by the status it wraps, and Id follows it, so
                    // Refresh loads the original.
                    if (timelineFiltered.ResharedStatus != null)
                    {
                        TimelineItem = timelineFiltered.ResharedStatus;
                        Id = timelineFiltered.ResharedStatus.Id;
                    }
                    else
                    {
                        TimelineItem = timelineFiltered;
                        Id = id;
                    }

                    ContentVisibility = Visibility.Visible;
                }
            }
        }

        #endregion

        #region Public Methods

        public void Refresh()
        {
            IsBusy = true;

            DBSDataServices.Instance.GetTimelineServices().LoadItemById(Id, (statusPack, contentVisibility) =>
            {
                if (statusPack != null && statusPack.Status != null)
                {
                    // If the loaded status is itself a reshare, the page switches to the original
                    // and loads again. IsBusy stays true across the second call, and StatusPack
                    // and the flags come only from the original's pack.
                    if (statusPack.Status.ResharedStatus != null)
                    {
                        TimelineItem = statusPack.Status.ResharedStatus;
                        Id = TimelineItem.Id;
                        Refresh();
                    }
                    else
                    {
                        TimelineItem = statusPack.Status;
                        // The original status's ReshareId is kept for DeleteStatus.
                        ResharedId = statusPack.Status.ReshareId;

                        StatusPack = statusPack;
                        ContentVisibility = Visibility.Visible;

                        // StatusPack has to be set first, since UpdateUIControl reads its Status,
                        // Comments and user lists.
                        UpdateUIControl();

                        IsBusy = false;
                    }
                }
                else
                {
                    // Without a status, visibility comes from the service, and both counts are
                    // shown as zero.
                    ContentVisibility = contentVisibility;
                    IsBusy = false;
                    IsResharedCountZero = true;
                    IsCommentCountZero = true;
                }
            });
        }

        public void Reshare(System.Action callback)
        {
            DBSDataServices.Instance.GetTimelineServices().ReshareById(Id, (status) =>
            {
                // The callback runs before Refresh starts, so callers act before the reshare flags
                // are reloaded.
                if (callback != null)
                {
                    callback();
                }

                Refresh();
            });
        }

        public void DeleteStatus(System.Action callback)
        {
            // The current user's own status is deleted by its id; otherwise ResharedId is deleted.
            // Both read values set by an earlier Refresh.
            var idToDelete = IsSelfStatus ? StatusPack.Status.Id : ResharedId;

            DBSDataServices.Instance.GetTimelineServices().DeleteItemById(idToDelete, () =>
            {
                // Deleting one's own status reloads nothing; in the other case, Refresh reloads
                // the status whose reshare was removed.
                if (!IsSelfStatus)
                {
                    Refresh();
                }

                if (callback != null)
                {
                    callback();
                }
            });
        }

        public void DeleteComment(ulong commentId, System.Action callback)
        {
            DBSDataServices.Instance.GetTimelineServices().DeleteCommentById(commentId, () =>
            {
                if (callback != null)
                {
                    callback();
                }

                Refresh();
            });
        }

        public void Like(System.Action callback)
        {
            // Passes !HaveLiked as the new state, so one call likes an unliked status and the next
            // call unlikes it.
            DBSDataServices.Instance.GetTimelineServices().LikeById(Id, !HaveLiked, () =>
            {
                // Flips the flag at once; the Refresh that follows sets HaveLiked again from the
                // pack's LikeUsers.
                HaveLiked = !HaveLiked;

                if (callback != null)
                {
                    callback();
                }

                Refresh();
            });
        }

        private void UpdateUIControl()
        {
            IsSelfStatus = StatusPack.Status.User.Id == DBSDataServices.Instance.CurrentUserId;
            // ResharedCount comes from TimelineItem and the comments come from the pack; after
            // Refresh both describe the same status.
            IsResharedCountZero = (TimelineItem.ResharedCount == 0) ? true : false;
            IsCommentCountZero = (StatusPack.Comments.Length == 0) ? true : false;

            HaveLiked = FindUser(StatusPack.LikeUsers);
            HaveReshared = FindUser(StatusPack.ReshareUsers);
        }

        /// <summary>
        /// Scans for the current user id and stops at the first match; an empty array gives false.
        /// </summary>
        private bool FindUser(User[] users)
        {
            foreach (var item in users)
            {
                if (item.Id == DBSDataServices.Instance.CurrentUserId)
                {
                    return true;
                }
            }

            return false;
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
    }
}
