/*
 * Shows a busy overlay and an animated progress bar over a content area while IsBusy is true.
 * Changing IsBusy runs a callback that switches the template parts OnApplyTemplate looked up by
 * name; a change made before the template is applied is shown by OnApplyTemplate once the parts
 * exist. IsContentEnabled decides whether the wrapped content stays usable while busy.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Microsoft.Phone.Controls;

namespace SylaTia.Controls
{
  [StyleTypedProperty(Property="ProgressBarStyle", StyleTargetType=typeof(Microsoft.Phone.Controls.PerformanceProgressBar))] 
  [StyleTypedProperty(Property="OverlayStyle", StyleTargetType=typeof(Rectangle))]
  public class BusyIndicator : ContentControl
  {
    /// <summary>
    /// Defaults to false, and only a real change of value fires OnIsBusyChanged, so setting false
    /// on a fresh control does nothing.
    /// </summary>
    public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register("IsBusy", typeof(bool), typeof(BusyIndicator), new PropertyMetadata(false, OnIsBusyChanged));
    public static readonly DependencyProperty BusyContentProperty = DependencyProperty.Register("BusyContent", typeof(object), typeof(BusyIndicator), null);
    public static readonly DependencyProperty BusyContentTemplateProperty = DependencyProperty.Register("BusyContentTemplate", typeof(DataTemplate), typeof(BusyIndicator), null);
    public static readonly DependencyProperty OverlayStyleProperty = DependencyProperty.Register("OverlayStyle", typeof(Style), typeof(BusyIndicator), null);
    public static readonly DependencyProperty ProgressBarStyleProperty = DependencyProperty.Register("ProgressBarStyle", typeof(Style), typeof(BusyIndicator), null);
    
    protected bool IsContentVisible { get; set; }
    /// <summary>
    /// A plain property that is read only at the moment IsBusy turns true, so changing it while
    /// already busy has no effect until the next busy cycle.
    /// </summary>
    public bool IsContentEnabled { get; set; }

    public bool IsBusy
    {
      get { return (bool)GetValue(IsBusyProperty); }
      set { SetValue(IsBusyProperty, value); }
    }

    public object BusyContent
    {
      get { return GetValue(BusyContentProperty); }
      set { SetValue(BusyContentProperty, value); }
    }

    public DataTemplate BusyContentTemplate
    {
      get { return (DataTemplate)GetValue(BusyContentTemplateProperty); }
      set { SetValue(BusyContentTemplateProperty, value); }
    }

    public Style OverlayStyle
    {
      get { return (Style)GetValue(OverlayStyleProperty); }
      set { SetValue(OverlayStyleProperty, value); }
    }

    public Style ProgressBarStyle
    {
      get { return (Style)GetValue(ProgressBarStyleProperty); }
      set { SetValue(ProgressBarStyleProperty, value); }
    }

    public BusyIndicator()
    {
      IsContentEnabled=true;
      // Makes the framework look up this control's default style, and so its template, by the
      // BusyIndicator type.
      DefaultStyleKey = typeof(BusyIndicator);
    }

    ContentControl m_Content;
    Border m_BusyContentBorder;
    PerformanceProgressBar m_PerformanceProgressBar;
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // The parts are found by the names content, brdBusyContent and ctlProgressBar, and the as
      // casts leave a field null when a part is missing or of another type.
      m_Content = GetTemplateChild("content") as ContentControl;
      m_BusyContentBorder = GetTemplateChild("brdBusyContent") as Border;
      m_PerformanceProgressBar = GetTemplateChild("ctlProgressBar") as PerformanceProgressBar;
      // IsBusy may have been set, in markup or by a binding, before the parts existed.
      OnIsBusyChanged(null);
    }

    private static void OnIsBusyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((BusyIndicator)d).OnIsBusyChanged(e);
    }

    protected virtual void OnIsBusyChanged(DependencyPropertyChangedEventArgs e)
    {   
      // When busy, the code starts the indeterminate animation, shows the overlay and enables the
      // content only if IsContentEnabled is set. With the default of true, the content stays
      // usable under the overlay. Before the template is applied there are no parts to switch.
      if (m_Content == null || m_BusyContentBorder == null || m_PerformanceProgressBar == null)
      {
        return;
      }
      if (IsBusy)
      {
        m_PerformanceProgressBar.IsIndeterminate = true;
        m_BusyContentBorder.Visibility=Visibility.Visible;
        m_Content.IsEnabled = IsContentEnabled;
      }
      else 
      {             
        // When not busy, the content is always re-enabled, whatever IsContentEnabled held, and the
        // animation stops.
        m_BusyContentBorder.Visibility=Visibility.Collapsed;
        if(!m_Content.IsEnabled)
        {
          m_Content.IsEnabled = true;
        }
        m_PerformanceProgressBar.IsIndeterminate = false;
      }
    }  
  }
}
