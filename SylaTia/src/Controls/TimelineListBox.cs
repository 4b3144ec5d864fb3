/*
 * A ListBox that gives header and footer timeline items their own templates and gives all other
 * items the normal ItemTemplate.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using SylaTia.Models;

namespace SylaTia.Controls
{
  public class TimelineListBox:ListBox
  {
    public DataTemplate HeaderItemTemplate { get; set; }
    public DataTemplate FooterItemTemplate { get; set; }

    protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
    {
      base.PrepareContainerForItemOverride(element, item);
      ListBoxItem itContainer = (ListBoxItem)element;
      // Every item is read as a TimelineItem. A header or footer whose special template is unset
      // falls back to ItemTemplate, and IsHeader wins when both flags are set.
      TimelineItem tlItem = item as TimelineItem;
      if (tlItem.IsFooter || tlItem.IsHeader)
      {
        if (HeaderItemTemplate != null && tlItem.IsHeader)
        {
          itContainer.ContentTemplate = HeaderItemTemplate;
        }
        else if (FooterItemTemplate != null && tlItem.IsFooter)
        {
          itContainer.ContentTemplate = FooterItemTemplate;
        }
        else
        {
          itContainer.ContentTemplate = ItemTemplate;
        }
      }
      else
      {
        itContainer.ContentTemplate = ItemTemplate;
      }
      itContainer.Content = item;
    }
  }
}
