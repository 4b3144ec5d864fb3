/*
 * Chooses between two templates for mention items according to whether they carry a status.
 */
using System.Windows;
using System.Windows.Controls;
using SylaTia.Models;

namespace SylaTia.Controls
{
  public class MentionsItemTemplateSelector : DataTemplateSelector
  {
    public DataTemplate CommentMentionsTemplate { get; set; }
    public DataTemplate MentionsTemplate { get; set; }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      var mention=item as CommentMentions;
      if (mention != null)
      {
        // A CommentMentions without a Status gets CommentMentionsTemplate, and any other type gets
        // no template from the base.
        if (mention.Status == null)
        {
          return CommentMentionsTemplate;
        }
        return MentionsTemplate;
      }
      return base.SelectTemplate(item, container);
    }
  }
}
