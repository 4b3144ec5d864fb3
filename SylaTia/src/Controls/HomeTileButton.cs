using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SylaTia.Controls
{
    /// <summary>
    /// 手机首界面上的磁贴式按钮控件
    /// </summary>
    public class HomeTileButton : Button
    {
        /// <summary>
        /// Using a DependencyProperty as the backing store for ImageSource.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(HomeTileButton), null);
        /// <summary>
        /// 按钮的图形
        /// </summary>
        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        /// <summary>
        /// Using a DependencyProperty as the backing store for ContrastImageSource.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty ContrastImageSourceProperty =
            DependencyProperty.Register("ContrastImageSource", typeof(ImageSource), typeof(HomeTileButton), null);
        /// <summary>
        /// 在按钮被按下时，显示的图形
        /// </summary>
        public ImageSource ContrastImageSource
        {
            get { return (ImageSource)GetValue(ContrastImageSourceProperty); }
            set { SetValue(ContrastImageSourceProperty, value); }
        }

        /// <summary>
        /// Using a DependencyProperty as the backing store for Number.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty NumberProperty =
            DependencyProperty.Register("Number", typeof(string), typeof(HomeTileButton), new PropertyMetadata(Number_PropertyChanged));
        /// <summary>
        /// 数量
        /// </summary>
        public string Number
        {
            get { return (string)GetValue(NumberProperty); }
            set { SetValue(NumberProperty, value); }
        }
        private static void Number_PropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            HomeTileButton tileButton = (HomeTileButton)sender;
            var newValue = args.NewValue;
            if (newValue != null)
            {
                string number = newValue as string;
                tileButton.NumberVisibility = number != "+0" ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Using a DependencyProperty as the backing store for NumberVisibility.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty NumberVisibilityProperty =
            DependencyProperty.Register("NumberVisibility", typeof(Visibility), typeof(HomeTileButton), new PropertyMetadata(Visibility.Collapsed));
        /// <summary>
        /// 显示或隐藏数量的可视化状态
        /// </summary>
        public Visibility NumberVisibility
        {
            get { return (Visibility)GetValue(NumberVisibilityProperty); }
            set { SetValue(NumberVisibilityProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HomeTileButton"/> class.
        /// </summary>
        public HomeTileButton()
        {
            this.DefaultStyleKey = typeof(HomeTileButton);
        }
    }
}
