/*
 * Pop-up control for choosing a followed user to mention. It creates its SelectMentionViewModel
 * once, on the first Loaded, and exposes the choice through SelectedUser. The host learns of a
 * choice or a dismissal only through the Ok and Close events, which carry a null sender and null
 * arguments, so it must read SelectedUser itself. Picking a list item raises Ok at once, just as
 * the OK button does.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using SylaTia.ViewModels;
using SylaTia.Models;
using Microsoft.Phone.Controls;
using System.ComponentModel;
using SylaTia.Services;
using SylaTia.Utils;

namespace SylaTia.Views
{
    public partial class SelectMentionView : UserControl
    {
        /// <summary>
        /// Ok fires from the OK button and from picking an item while the control is visible; Close
        /// fires only from Cancel.
        /// </summary>
        public event RoutedEventHandler Ok;
        public event RoutedEventHandler Close;

        PhoneApplicationPage m_ParentPage;
        PropertyChangedEventHandler ViewModel_PropertyChangedEventHandler;
        SelectMentionViewModel m_ViewModel;
        /// <summary>
        /// Null until the view has loaded and the view model holds a selection.
        /// </summary>
        public InFollowing SelectedUser 
        {
            get { if (m_ViewModel != null && m_ViewModel.SelectedUser != null) return m_ViewModel.SelectedUser; else return null; }         
        }

        public SelectMentionView()
        {
            InitializeComponent();

            // Takes whichever page the root frame is showing at the moment this control is
            // constructed.
            m_ParentPage = (System.Windows.Application.Current as App).RootFrame.Content as PhoneApplicationPage;
            ViewModel_PropertyChangedEventHandler = new PropertyChangedEventHandler(ViewModel_PropertyChanged);
            Loaded += SelectMentionView_Loaded;
            Unloaded += SelectMentionView_Unloaded;
        }

        private void SelectMentionView_Loaded(object sender, RoutedEventArgs e)
        {
            // The view model is kept across unload and reload, so state from an earlier showing
            // survives later ones.
            if (m_ViewModel == null)
            {
                m_ViewModel = new SelectMentionViewModel();
                this.DataContext = m_ViewModel;
            }
            // Attached on every Loaded and removed on every Unloaded, which keeps exactly one
            // subscription while the control is shown. The cached delegate makes the removal match
            // the addition.
            m_ViewModel.PropertyChanged += ViewModel_PropertyChangedEventHandler;
        }

        private void SelectMentionView_Unloaded(object sender, RoutedEventArgs e)
        {
            m_ViewModel.PropertyChanged -= ViewModel_PropertyChangedEventHandler;
        }

        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private void appbtnOk_Click(object sender, RoutedEventArgs e)
        {
            if (Ok != null) Ok(null,null);
        }

        private void appbtnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (Close != null) Close(null, null);
        }

        private void PhoneTextBox_ActionIconTapped(object sender, EventArgs e)
        {
            txtUserInput.Text = "";
        }

        private void PhoneTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((TextBox)sender).GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }

        private void lstFollowing_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The visibility check keeps selection changes made while the control is hidden from
            // raising Ok.
            if(this.Visibility== System.Windows.Visibility.Visible && lstFollowing.SelectedItem != null)
            {
                //嗯,需要将光标移至文本末
                txtUserInput.Select(txtUserInput.Text.Length, 0);
                if (Ok != null) Ok(null, null);
            }
        }

        public void ResetInputText()
        {
            txtUserInput.Text = "";
            // If the text box had focus, moving focus to the list fires the box's LostFocus and
            // restores the list's margin.
            this.lstFollowing.Focus();
        }

        private void txtUserInput_LostFocus(object sender, RoutedEventArgs e)
        {
            this.lstFollowing.Margin = new Thickness(0, 0, 0, 0);

        }

        private void txtUserInput_GotFocus(object sender, RoutedEventArgs e)
        {
            // A bottom margin of 340 shrinks the list's area while the user types; LostFocus sets
            // it back to zero.
            this.lstFollowing.Margin = new Thickness(0, 0, 0, 340);
           
        }






    }
}
