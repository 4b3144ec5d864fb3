/*
 * Gives each CommentMentions entry its own template while its container is prepared: plain entries
 * get the inherited ItemTemplate, and header or footer entries get HeaderItemTemplate or
 * FooterItemTemplate when one is set.
 */
using System.Windows.Controls;
using System.Windows;
using SylaTia.Models;

namespace SylaTia.Controls
{
    public class MentionItemsControl : ItemsControl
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

        /// <summary>
        /// An entry flagged as both header and footer takes HeaderItemTemplate if it is set, and a
        /// flagged entry whose template is null falls back to ItemTemplate.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ContentPresenter presenter = element as ContentPresenter;
            CommentMentions mentions = item as CommentMentions;
            if (!mentions.IsFooter && !mentions.IsHeader)
            {
                presenter.ContentTemplate = base.ItemTemplate;
            }
            else if (HeaderItemTemplate != null && mentions.IsHeader)
            {
                presenter.ContentTemplate = HeaderItemTemplate;
            }
            else if (FooterItemTemplate != null && mentions.IsFooter)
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
