/*
 * Downloads an image from a url and shows it once the download succeeds. Setting ImageSrc fires
 * OnImageSrcPropertyChanged, which starts an HttpHelper image request through LoadSrcImage. Its
 * callback puts the bitmap into imgTarget and raises ImageDownloaded. An optional indeterminate
 * progress bar, added on demand to LayoutRoot, runs from the request until the image arrives or
 * the request fails.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using SylaTia.Utils;
using Microsoft.Phone.Controls;

namespace SylaTia.Controls
{
  public partial class PlaceHolderImage : UserControl
  {
    public static readonly DependencyProperty ImageStretchProperty = DependencyProperty.Register("ImageStretch", typeof(Stretch), typeof(PlaceHolderImage), null);
    public static readonly DependencyProperty ImageSrcProperty = DependencyProperty.Register("ImageSrc", typeof(string), typeof(PlaceHolderImage), new PropertyMetadata(OnImageSrcPropertyChanged));

    private PerformanceProgressBar m_ProgressBar;
    private bool m_IsShowProgressBar;
    public bool IsShowProgressBar
    {
      get { return m_IsShowProgressBar; }
      set
      {
        // The first assignment, true or false, creates the progress bar and adds it over the
        // image, and later assignments only change the flag.
        m_IsShowProgressBar = value;
        if (m_ProgressBar == null)
        {
          m_ProgressBar = new PerformanceProgressBar();
          LayoutRoot.Children.Add(m_ProgressBar);
        }
      }
    }

    public ImageSource ImageSource
    {
      get { return imgTarget.Source; }
    }

    public event EventHandler ImageDownloaded;

    public Stretch ImageStretch
    {
      get { return (Stretch)GetValue(ImageStretchProperty); }
      set { SetValue(ImageStretchProperty, value); }
    }

    public string ImageSrc
    {
      get { return (string)GetValue(ImageSrcProperty); }
      set { SetValue(ImageSrcProperty, value); }
    }

    private static void OnImageSrcPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
    {
      var placeHolderImage = (PlaceHolderImage)sender;
      var newImageSrc = (string)args.NewValue;
      // Setting ImageSrc to null starts no download and leaves the current image on screen.
      if (placeHolderImage == null || newImageSrc == null) { return; }
      if (placeHolderImage.IsShowProgressBar)
      {
        placeHolderImage.m_ProgressBar.IsIndeterminate = true;
      }

      placeHolderImage.LoadSrcImage(newImageSrc, (bitmapImage)=>
      {
        // A download that ImageSrc has since moved on from must not overwrite the newer image.
        if (placeHolderImage.ImageSrc != newImageSrc) { return; }
        placeHolderImage.imgTarget.Source = bitmapImage;
        placeHolderImage.imgTarget.Visibility=Visibility.Visible;
        if (placeHolderImage.IsShowProgressBar)
        {
          placeHolderImage.m_ProgressBar.IsIndeterminate = false;
        }

        if (placeHolderImage.ImageDownloaded != null)
        {
          // Raised with a null sender and null arguments, so handlers must not rely on either.
          placeHolderImage.ImageDownloaded(null, null);
        }     
      });
    }

    private void LoadSrcImage(string src, Action<BitmapImage> callback)
    {
      HttpHelper request = HttpHelper.CreateHttpImageRequest(src);
      request.BeginRequest((s, args) =>
      {
        var imageArgs = args as ResponseReceivedImageEventArgs;
        // The callback runs only for a response with no error that carries image data. Otherwise
        // the image stays as it was, ImageDownloaded is not raised and, if src is still the
        // current source, the progress bar stops.
        if (args != null && args.Error == null && imageArgs != null)
        {
          callback(imageArgs.BitmapImage);
        }
        else if (IsShowProgressBar && src == ImageSrc)
        {
          m_ProgressBar.IsIndeterminate = false;
        }
      });
    }

    public PlaceHolderImage()
    {
      InitializeComponent();
      imgTarget.DataContext = this;
    }
  }
}
