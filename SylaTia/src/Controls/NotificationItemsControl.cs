/*
 * Chooses a template for each Notification entry as its container is prepared: HeaderItemTemplate
 * or FooterItemTemplate for flagged entries and the inherited ItemTemplate otherwise. The entry is
 * then set as the presenter's content.
 */
using System.Windows.Controls;
using System.Windows;
using SylaTia.Models;

namespace SylaTia.Controls
{
    public class NotificationItemsControl : ItemsControl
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
            // Base preparation runs first, so the template assignments below come last. With
            // HeaderItemTemplate null, a header entry falls through to the footer check and then
            // to ItemTemplate.
            base.PrepareContainerForItemOverride(element, item);
            ContentPresenter presenter = element as ContentPresenter;
            Notification notification = item as Notification;
            if (!notification.IsFooter && !notification.IsHeader)
            {
                presenter.ContentTemplate = base.ItemTemplate;
            }
            else if (HeaderItemTemplate != null && notification.IsHeader)
            {
                presenter.ContentTemplate = HeaderItemTemplate;
            }
            else if (FooterItemTemplate != null && notification.IsFooter)
            {
                presenter.ContentTemplate = FooterItemTemplate;
            }
            else
            {
                presenter.ContentTemplate = base.ItemTemplate;
            }
            presenter.Content = item;
        }
    }
}
