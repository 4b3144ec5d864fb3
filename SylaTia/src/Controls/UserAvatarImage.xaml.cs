using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using SylaTia.Utils;

namespace SylaTia.Controls
{
    /// <summary>
    /// 头像显示控件
    /// </summary>
    public partial class UserAvatarImage : UserControl
    {
        /// <summary>
        /// Using a DependencyProperty as the backing store for ImageSource.  This enables animation, styling, binding, etc...
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(string), typeof(UserAvatarImage), null);
        /// <summary>
        /// 头像的URL地址
        /// </summary>
        public string ImageSource
        {
            get { return (string)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UserAvatarImage"/> class.
        /// </summary>
        public UserAvatarImage()
        {
            this.InitializeComponent();
            this.LayoutRoot.DataContext = this; // 数据绑定上下文，让控件属性可以绑定到这个控件的DependencyProperty上
        }
    }
}
