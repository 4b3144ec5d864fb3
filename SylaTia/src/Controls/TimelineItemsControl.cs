/*
 * Picks a data template for each item of an ItemsControl, giving items flagged as header or footer
 * their own template when one is set and using ItemTemplate for the rest.
 */
namespace SylaTia.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;
    using Microsoft.Phone.Controls;
    using SylaTia.Models;

    public class TimelineItemsControl : ItemsControl
    {
        /// <summary>
        /// Plain CLR properties rather than dependency properties, so XAML can set them directly
        /// but they cannot be binding targets.
        /// </summary>
        public DataTemplate HeaderItemTemplate { get; set; }
        public DataTemplate FooterItemTemplate { get; set; }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            var cp = element as ContentPresenter;
            var timelineItem = item as TimelineItem;
            // Ordinary items always use ItemTemplate, and a header or footer whose matching
            // template property is null falls through to the last branch and gets ItemTemplate
            // too.
            if (!timelineItem.IsFooter && !timelineItem.IsHeader)
            {
                cp.ContentTemplate = this.ItemTemplate;
            }
            else if (this.HeaderItemTemplate != null && timelineItem.IsHeader)
            {
                cp.ContentTemplate = this.HeaderItemTemplate;
            }
            else if (this.FooterItemTemplate != null && timelineItem.IsFooter)
            {
                cp.ContentTemplate = this.FooterItemTemplate;
            }
            else
            {
                cp.ContentTemplate = this.ItemTemplate;
            }
            cp.Content = item;
        }
    }
}
