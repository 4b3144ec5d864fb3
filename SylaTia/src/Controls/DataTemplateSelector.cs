/*
 * A content control that picks its own ContentTemplate each time its content changes by calling
 * the overridable SelectTemplate, and it stretches to fill its container.
 */
using System.Windows;
using System.Windows.Controls;

namespace SylaTia.Controls
{
  public abstract class DataTemplateSelector : ContentControl
  {
    public DataTemplateSelector()
    {
      this.HorizontalAlignment = HorizontalAlignment.Stretch;
      this.VerticalAlignment = VerticalAlignment.Stretch;
      this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
      this.VerticalContentAlignment = VerticalAlignment.Stretch;
    }

    public virtual DataTemplate SelectTemplate(object item, DependencyObject container)
    {
      // The base choice is no template, which subclasses return for items they do not handle.
      return null;
    }

    protected override void OnContentChanged(object oldContent, object newContent)
    {
      base.OnContentChanged(oldContent, newContent);
      this.ContentTemplate = SelectTemplate(newContent, this);
    }
  }
}
