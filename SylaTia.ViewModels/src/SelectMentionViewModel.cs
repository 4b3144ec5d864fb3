/*
 * Offers a filtered list of the current user's followed accounts for choosing a mention target,
 * keeping a text box and a list selection in step. A CollectionViewSource wraps the followed users
 * from the user services for id 0. Its Filter handler matches the typed text against each user's
 * UserName, Uid and PinYin, ignoring case. UserInputText and SelectedUser feed each other:
 * choosing a user writes its UserName into the text, and typing anything else clears the
 * selection. The OK button flag is true only while the text equals the selected user's name.
 */
using System.ComponentModel;
using System.Windows.Data;
using SylaTia.Models;
using SylaTia.Services;

namespace SylaTia.ViewModels
{
    public class SelectMentionViewModel : INotifyPropertyChanged
    {
        #region Private Fields

        /// <summary>
        /// Built once in the constructor; the view it exposes is filtered again on every text
        /// change.
        /// </summary>
        private CollectionViewSource m_FollowingViewSource;
        private bool m_IsApplicationBarOkButtonEnabled;
        private string m_UserInputText;
        private InFollowing m_SelectedUser;

        #endregion

        #region Public Property

        public ICollectionView FollowingUsersView
        {
            get { return m_FollowingViewSource.View; }
        }

        public bool IsApplicationBarOkButtonEnabled
        {
            get
            {
                return m_IsApplicationBarOkButtonEnabled;
            }
            set
            {
                m_IsApplicationBarOkButtonEnabled = value;
                OnPropertyChanged("IsApplicationBarOkButtonEnabled");
            }
        }

        public string UserInputText
        {
            get
            {
                return m_UserInputText;
            }
            set
            {
                m_UserInputText = value;

                // Choosing a user sets the text to its name, so this branch keeps the selection.
                // Any edit that makes the text differ drops it, for example typing "ann" after
                // choosing "anna".
                if (SelectedUser != null && UserInputText == SelectedUser.UserName)
                {
                    IsApplicationBarOkButtonEnabled = true;
                }
                else
                {
                    SelectedUser = null;
                    IsApplicationBarOkButtonEnabled = false;
                }

                // Refresh makes the view run the Filter handler again against the new text.
                m_FollowingViewSource.View.Refresh();

                OnPropertyChanged("UserInputText");
            }
        }

        public InFollowing SelectedUser
        {
            get { return m_SelectedUser; }
            set
            {
                m_SelectedUser = value;
                if (SelectedUser != null)
                {
                    // Writes through the UserInputText setter, which finds a matching name and
                    // enables the OK button instead of clearing this selection.
                    UserInputText = SelectedUser.UserName;
                }

                OnPropertyChanged("SelectedUser");
            }
        }

        #endregion

        #region Constructor

        public SelectMentionViewModel()
        {
            var userServices = DBSDataServices.Instance.GetUserServices(0);

            m_FollowingViewSource = new CollectionViewSource();
            m_FollowingViewSource.Source = userServices.InFollowingUsers;
            m_FollowingViewSource.Filter += new System.Windows.Data.FilterEventHandler(m_FollowingViewSource_Filter);
        }

        #endregion

        #region Data Private Methods

        private void m_FollowingViewSource_Filter(object sender, System.Windows.Data.FilterEventArgs e)
        {
            // Before anything is typed, every followed user is shown.
            if (UserInputText == null)
            {
                e.Accepted = true;
                return;
            }

            // An item is rejected by default; one of the three field checks below must accept it.
            e.Accepted = false;

            if (e.Item == null)
            {
                return;
            }

            // Trimmed and lower-cased once, so " Li" becomes "li" and matches a user name such as
            // "Alice".
            var userInputTextFormatted = UserInputText.Trim().ToLower();
            var inFollowing = (e.Item) as InFollowing;

            // Fields are tried in order, and the first match ends the search.
            if (FilterField(e, userInputTextFormatted, inFollowing.UserName))
            {
                return;
            }

            if (FilterField(e, userInputTextFormatted, inFollowing.Uid))
            {
                return;
            }

            FilterField(e, userInputTextFormatted, inFollowing.PinYin);
        }

        private static bool FilterField(System.Windows.Data.FilterEventArgs e, string userInputTextFormatted, string userInformation)
        {
            // The match is a case-insensitive substring test, because the caller has already
            // lower-cased the input.
            userInformation = userInformation.ToLower();
            if (userInformation.Contains(userInputTextFormatted))
            {
                e.Accepted = true;
            }

            // Returns whether the item is now accepted, so the caller can stop early.
            return e.Accepted;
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
