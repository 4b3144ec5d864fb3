/*
 * Chooses how a timeline entry is drawn from its shape. Footer entries get FooterTemplate when it
 * is set, reshares are judged by the reshared status, and all other entries by their own
 * attachments. In both cases only the first attachment's Medias count matters: zero gives the
 * article template, one gives the photo template, and two or more give the photo-list template. A
 * missing or empty attachment list also gives the article template, and objects that are not
 * TimelineItem go to the base selector.
 */
using System.Windows;
using SylaTia.Models;

namespace SylaTia.Controls
{
    public class TimelineItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ResharedArticleTemplate
        {
            get;
            set;
        }

        public DataTemplate ResharedPhotoTemplate
        {
            get;
            set;
        }

        public DataTemplate ResharedPhotoListTemplate
        {
            get;
            set;
        }

        public DataTemplate ArticleTemplate
        {
            get;
            set;
        }


        public DataTemplate PhotoTemplate
        {
            get;
            set;
        }


        public DataTemplate PhotoListTemplate
        {
            get;
            set;
        }

        public DataTemplate CultureTemplate
        {
            get;
            set;
        }


        public DataTemplate FooterTemplate
        {
            get;
            set;
        }


        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var timelineitem = item as TimelineItem;
            if (timelineitem != null)
            {
                // A footer entry with FooterTemplate null gets no special handling and goes on
                // through the reshare and attachment checks.
                if (timelineitem.IsFooter && FooterTemplate != null)
                {
                    return FooterTemplate;
                }
                // This is checked before the entry's own attachments, so a reshare's template
                // depends only on the reshared status. For example, a reshare whose first
                // attachment holds 3 medias gets ResharedPhotoListTemplate whatever the outer
                // entry carries.
                if (timelineitem.ResharedStatus != null)
                {
                    var resharedItem = timelineitem.ResharedStatus;
                    if (resharedItem.Attachments != null && resharedItem.Attachments.Count > 0)
                    {
                        if (resharedItem.Attachments[0].Medias.Count == 0)
                        {
                            return ResharedArticleTemplate;
                        }
                        if (resharedItem.Attachments[0].Medias.Count == 1)
                        {
                            return ResharedPhotoTemplate;
                        }
                        return ResharedPhotoListTemplate;
                    }
                    return ResharedArticleTemplate;
                }
                if (timelineitem.Attachments != null && timelineitem.Attachments.Count > 0)
                {
                    if (timelineitem.Attachments[0].Medias.Count == 0)
                    {
                        return ArticleTemplate;
                    }
                    if (timelineitem.Attachments[0].Medias.Count == 1)
                    {
                        return PhotoTemplate;
                    }
                    return PhotoListTemplate;
                }
                return ArticleTemplate;
            }
            return base.SelectTemplate(item, container);
        }

    }
}
