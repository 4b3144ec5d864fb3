/*
 * A ListBox that chooses each row's template from its bound User. Header and footer users get
 * their own templates when those are set, and every other row uses ItemTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using SylaTia.Models;

namespace SylaTia.Controls
{
    public class UserFollowListBox : ListBox
    {
        public DataTemplate HeaderItemTemplate
        {
            get;
            set;
        }

        public DataTemplate FooterItemTemplate
        {
            get;
            set;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ListBoxItem lbi =(ListBoxItem)element;
            User user = item as User;
            // Every item must be a User. Ordinary rows are matched first. A header or footer whose
            // template is null falls through to ItemTemplate in the last branch.
            if (user.IsFooter == false && user.IsHeader == false)
            {
                lbi.ContentTemplate = ItemTemplate;
            }
            else if(HeaderItemTemplate != null && user.IsHeader)
            {
                lbi.ContentTemplate = HeaderItemTemplate;
            }
            else if(FooterItemTemplate != null && user.IsFooter)
            {
                lbi.ContentTemplate = FooterItemTemplate;
            }
            else
            {
                lbi.ContentTemplate = ItemTemplate;
            }
            lbi.Content = item;
        }
    }
}
