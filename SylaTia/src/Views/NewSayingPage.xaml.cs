/*
 * Drives the page for writing a new broadcast, a reply, a shared photo or a feedback message. The
 * Loaded handler reads the navigation query string once, picks a view model and prepares state for
 * the requested mode, then makes that view model the DataContext. The application bar feeds the
 * view model: Send calls Post, the mention button opens an overlay whose result goes to
 * AddMention, and the photo button runs a chooser. The chooser's result, like the camera task's,
 * lands in one shared handler that stores the image stream on the view model. Back navigation and
 * the cancel button both go through ConfirmGoBack, which asks before discarding text or a photo.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using SylaTia.Utils;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.ComponentModel;
using Microsoft.Phone.Tasks;
using SylaTia.ViewModels;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Input;
using System.IO.IsolatedStorage;
using System.IO;
using SylaTia.Models;

namespace SylaTia.Views
{
    //新广播，回应，以及反馈界面
    public partial class NewSayingPage : PhoneApplicationPage
    {
        private PhotoChooserTask m_PhotoChooserTask;  // 选择文件夹中相片
        private CameraCaptureTask m_CameraCaptureTask;  // 直接拍摄照片

        private NewStatusViewModel m_NewStatusViewModel;   // 视图模型

        private PropertyChangedEventHandler m_ViewModel_PropertyChangedEventHandler;  // 为视图模型注册属性改变的事件处理

        private ApplicationBar m_ApplicationBar;  // 主界面下方的工具栏
        private ApplicationBarIconButton m_SelectPhotoApplicationButton;  // 选择相片按钮
        private ApplicationBarIconButton m_SelectMentionApplicationButton;  // 选择同友按钮
        private ApplicationBarIconButton m_OKApplicationButton;  // 确认按钮

        public NewSayingPage()
        {
            InitializeComponent();

            m_ApplicationBar = new ApplicationBar();
            m_ApplicationBar.BackgroundColor = (System.Windows.Media.Color)Application.Current.Resources["CustomPhoneChromeColor"];
            m_ApplicationBar.ForegroundColor = (System.Windows.Media.Color)Application.Current.Resources["CustomPhoneForegroundColor"];

            // References to the buttons are kept so appbtnOK_Click can disable all three while
            // posting, and so reply mode can remove the photo button.
            m_OKApplicationButton = this.CreateApplicationBarIconButton(m_ApplicationBar, "发送", "/icons/appbar.check.rest.png", appbtnOK_Click);
            m_SelectMentionApplicationButton = this.CreateApplicationBarIconButton(m_ApplicationBar, "@好友", "/icons/appbar.mention.rest.png", appbtnAtFriend_Click);
            m_SelectPhotoApplicationButton = this.CreateApplicationBarIconButton(m_ApplicationBar, "相册", "/icons/appbar.feature.camera.rest.png", appbtnSelectPhoto_Click);

            this.ApplicationBar = m_ApplicationBar;

            m_PhotoChooserTask = new PhotoChooserTask();
            // ShowCamera lets the user take a new picture from inside the chooser as well as pick
            // an existing one.
            m_PhotoChooserTask.ShowCamera = true;
            m_PhotoChooserTask.Completed += new EventHandler<PhotoResult>(PhotoChooserOrCameraCaptureTask_Completed);

            m_CameraCaptureTask = new CameraCaptureTask();
            // Both tasks share one Completed handler, so a chosen photo and a captured photo are
            // stored the same way.
            m_CameraCaptureTask.Completed += new EventHandler<PhotoResult>(PhotoChooserOrCameraCaptureTask_Completed);

            this.Loaded += new RoutedEventHandler(NewSayingPage_Loaded);
            this.Unloaded += new RoutedEventHandler(NewSayingPage_Unloaded);

            m_ViewModel_PropertyChangedEventHandler = new PropertyChangedEventHandler(m_ViewModel_PropertyChanged);
        }

        //页面加载时触发事件
        private void NewSayingPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Starts as EmptySaying and is only overwritten on the first load. On later loads the
            // camera check below does not fire again, and the text box gets focus instead.
            byte type = (byte)NewStatusPageNavigationType.EmptySaying;

            // The view model is created once per page instance, so coming back to the page keeps
            // the text and attachment already entered.
            if (m_NewStatusViewModel == null)
            {
                // Both keys must be present, even for modes that ignore refid. Without them the
                // page navigates back immediately.
                if (this.NavigationContext.QueryString.ContainsKey("type") && this.NavigationContext.QueryString.ContainsKey("refid"))
                {
                    // If parsing fails, the out value is 0, which then goes through the switch
                    // like any other value.
                    byte.TryParse(this.NavigationContext.QueryString["type"], out type);
                    switch (type)
                    {
                        case (byte)NewStatusPageNavigationType.Feedback:  // 问题反馈
                            string feedBackContent = Helpers.GetStringValueFromQueryString(NavigationContext, "text");
                            ApplicationTitle.Text = "豆瓣说 - 反馈意见";
                            m_NewStatusViewModel = new NewSayingViewModel();
                            // The trailing space separates the prefilled text from what the user
                            // types next, since the caret is later placed at the end.
                            m_NewStatusViewModel.Text = feedBackContent + " ";
                            break;
                        case (byte)NewStatusPageNavigationType.EmptySaying:  // 空广播
                            m_NewStatusViewModel = new NewSayingViewModel();
                            break;
                        case (byte)NewStatusPageNavigationType.Reply:  // 回应广播
                            ulong refId = Helpers.GetUlongValueFromQueryString(NavigationContext, "refid");
                            string uid = Helpers.GetStringValueFromQueryString(NavigationContext, "uid");
                            string screenName = Helpers.GetStringValueFromQueryString(NavigationContext, "screenname");
                            string title = Helpers.GetStringValueFromQueryString(NavigationContext, "title");

                            // An empty title from the query string falls back to the default reply
                            // heading.
                            ApplicationTitle.Text = title != "" ? title : "豆瓣说 - 添加回复";
                            m_NewStatusViewModel = new NewCommentViewModel(refId, uid, screenName);
                            // Replies take no attachment, so the photo button is removed and the
                            // attachment image is hidden. The photo handlers below, which cast to
                            // NewSayingViewModel, are reached through these controls.
                            ApplicationBar.Buttons.Remove(m_SelectPhotoApplicationButton);
                            imgPhotoAttachment.Visibility = Visibility.Collapsed;
                            break;
                        case (byte)NewStatusPageNavigationType.SelectPhotoToShared:  // 分享相片
                            string photoId = Helpers.GetStringValueFromQueryString(NavigationContext, "fileid");

                            m_NewStatusViewModel = new NewSayingViewModel();
                            Microsoft.Xna.Framework.Media.MediaLibrary library = new Microsoft.Xna.Framework.Media.MediaLibrary();
                            // The fileid value is a media library token, which is turned back into
                            // the picture here.
                            Microsoft.Xna.Framework.Media.Picture picture = library.GetPictureFromToken(photoId);
                            BitmapImage bitmap = new BitmapImage();
                            // None turns off delayed creation, so SetSource decodes at once.
                            // PixelWidth and PixelHeight are then set before the JPEG encode
                            // below.
                            bitmap.CreateOptions = BitmapCreateOptions.None;
                            using (Stream pictureStream = picture.GetImage())
                            {
                                bitmap.SetSource(pictureStream);
                            }
                            library.Dispose();
                            imgPhotoAttachment.Source = bitmap;
                            WriteableBitmap writeableBitmap = new WriteableBitmap(bitmap);
                            MemoryStream st = new MemoryStream();
                            // Re-encodes at the picture's own size with quality 100. For example,
                            // a 1200x1600 photo becomes a 1200x1600 JPEG in memory, which becomes
                            // the attachment stream.
                            writeableBitmap.SaveJpeg(st, bitmap.PixelWidth, bitmap.PixelHeight, 0, 100);
                            // Rewinds so that whoever reads AttachmentFileStream starts at the
                            // first byte, not at the end position left by SaveJpeg.
                            st.Seek(0, SeekOrigin.Begin);
                            ((NewSayingViewModel)m_NewStatusViewModel).AttachmentFileStream = st;
                            break;
                        // Other values, including SelectPhotoToCamera, get a plain
                        // NewSayingViewModel. The camera itself is opened after the switch.
                        default:
                            m_NewStatusViewModel = new NewSayingViewModel();
                            break;
                    }
                }
                else
                {
                    // The return skips binding and the camera check, leaving the view model null.
                    NavigationService.GoBack();
                    return;
                }

                DataContext = m_NewStatusViewModel;
            }

            if (type == (byte)NewStatusPageNavigationType.SelectPhotoToCamera) // 相机拍摄
            {
                ShowCameraCapture();
            }
            else
            {
                this.txtContent.Focus();
                // Puts the caret after any prefilled text, such as the feedback text with its
                // trailing space.
                this.txtContent.Select(this.txtContent.Text.Length, 0);
            }

            if (m_NewStatusViewModel != null)
            {
                // Subscribed on every load and removed on every unload, so repeated visits do not
                // stack handlers on the view model.
                m_NewStatusViewModel.PropertyChanged += new PropertyChangedEventHandler(m_ViewModel_PropertyChanged);
            }
        }

        //页面卸载后触发事件
        private void NewSayingPage_Unloaded(object sender, RoutedEventArgs e)
        {
            if (m_NewStatusViewModel != null)
            {
                // A new delegate for the same method and instance compares equal, so this removes
                // the one added in the Loaded handler.
                m_NewStatusViewModel.PropertyChanged -= new PropertyChangedEventHandler(m_ViewModel_PropertyChanged);
            }
        }

        private void m_ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        // 重写返回事件处理
        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            // Cancelled by default. When the mention overlay is open, back only closes it;
            // otherwise the page leaves only if ConfirmGoBack returns false.
            e.Cancel = true;

            if (vieSelectMention.Visibility == Visibility.Visible)
            {
                this.vieSelectMention_Close(null, null);
            }
            else
            {
                // 确认退出
                e.Cancel = ConfirmGoBack();
            }
            base.OnBackKeyPress(e);
        }

        // 取消返回上一页
        private void appbtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // ConfirmGoBack returns true when the user wants to stay, so navigation happens only
            // on false.
            if (!ConfirmGoBack())
            {
                this.NavigationService.GoBack();
            }
        }

        // 提交数据
        private void appbtnOK_Click(object sender, System.EventArgs e)
        {
            // All three buttons are disabled so a second send cannot start while this one runs.
            // Both exit paths below turn them back on.
            m_OKApplicationButton.IsEnabled = false;
            m_SelectMentionApplicationButton.IsEnabled = false;
            m_SelectPhotoApplicationButton.IsEnabled = false;

            if (!NetworkHelper.IsConnected)
            {
                MessageBox.Show("连接网络异常。", "豆瓣说", MessageBoxButton.OK);
                m_OKApplicationButton.IsEnabled = true;
                m_SelectMentionApplicationButton.IsEnabled = true;
                m_SelectPhotoApplicationButton.IsEnabled = true;
                return;
            }

            this.scvTextBox.Focus();
            // The callback runs when posting ends. A non-null Error is shown and the page keeps
            // its content; null means success and the page closes.
            m_NewStatusViewModel.Post(delegate(Error error)
            {
                m_OKApplicationButton.IsEnabled = true;
                m_SelectMentionApplicationButton.IsEnabled = true;
                m_SelectPhotoApplicationButton.IsEnabled = true;

                if (error != null)
                {
                    MessageBox.Show(error.Message, "豆瓣说", MessageBoxButton.OK);
                }
                else
                {
                    this.NavigationService.GoBack();
                }
            });
        }

        private void appbtnSelectPhoto_Click(object sender, System.EventArgs e)
        {
            // The chooser is not opened while the phone is linked to Zune; the user gets a notice
            // instead.
            if (NetworkHelper.IsZuneConnected)
            {
                MessageBox.Show("温馨提示：使用此功能需要您先断开手机与电脑软件Zune的连接。", "豆瓣说", MessageBoxButton.OK);
                return;
            }

            try
            {
                // Disabled before Show so it cannot be tapped twice. The completion handler or the
                // catch below turns it back on.
                m_SelectPhotoApplicationButton.IsEnabled = false;
                m_PhotoChooserTask.Show();
            }
            catch (System.InvalidOperationException)
            {
                m_SelectPhotoApplicationButton.IsEnabled = true;
                MessageBox.Show("An error occurred.");
            }
        }

        private void appbtnAtFriend_Click(object sender, System.EventArgs e)
        {
            // 显示好友选择界面
            this.vieSelectMention.Visibility = System.Windows.Visibility.Visible;
            this.vieSelectMention.ResetInputText();
            // Hiding the bar leaves the overlay's own controls as the only actions until
            // vieSelectMention_Close or vieSelectMention_Ok restores m_ApplicationBar.
            this.ApplicationBar = null;
        }

        private void vieSelectMention_Close(object sender, RoutedEventArgs e)
        {
            // 隐藏好友选择界面
            this.vieSelectMention.Visibility = System.Windows.Visibility.Collapsed;
            this.ApplicationBar = m_ApplicationBar;
            this.txtContent.Focus();
        }

        private void vieSelectMention_Ok(object sender, RoutedEventArgs e)
        {
            this.vieSelectMention.Visibility = System.Windows.Visibility.Collapsed;
            this.ApplicationBar = m_ApplicationBar;

            // The chosen user goes to the view model, and the caret is moved to the end of the
            // updated text so typing continues there.
            m_NewStatusViewModel.AddMention(this.vieSelectMention.SelectedUser);
            this.txtContent.Select(this.txtContent.Text.Length, 0);
            this.txtContent.Focus();
        }

        // 打开图像捕捉界面
        private void ShowCameraCapture()
        {
            try
            {
                // Show can throw InvalidOperationException, which is reported in a message box
                // instead of escaping the handler.
                m_CameraCaptureTask.Show();
            }
            catch (System.InvalidOperationException)
            {
                MessageBox.Show("An error occurred.");
            }
        }

        private void PhotoChooserOrCameraCaptureTask_Completed(object sender, PhotoResult e)
        {
            this.txtContent.Focus();
            // Only an OK result replaces the attachment; a cancel keeps any earlier photo. The
            // same ChosenPhoto stream feeds the preview and becomes the attachment.
            if (e.TaskResult == TaskResult.OK)
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.SetSource(e.ChosenPhoto);
                this.imgPhotoAttachment.Source = bitmap;

                ((NewSayingViewModel)m_NewStatusViewModel).AttachmentFileStream = e.ChosenPhoto;
            }

            // Re-enabled for every result, matching the disable in appbtnSelectPhoto_Click.
            m_SelectPhotoApplicationButton.IsEnabled = true;
        }

        // 删除相片
        private void mnuDeletePhoto_Click(object sender, RoutedEventArgs e)
        {
            // Clearing the image source also matters to ConfirmGoBack, which treats a non-null
            // source as unsent content.
            this.imgPhotoAttachment.Source = null;
            ((NewSayingViewModel)m_NewStatusViewModel).AttachmentFileStream = null;
        }

        // 重新选择相片
        private void mnuRepickPhoto_Click(object sender, RoutedEventArgs e)
        {
            this.appbtnSelectPhoto_Click(sender, e);
        }

        private void imgPhotoAttachment_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Opens the attachment's context menu on a single tap, so delete and repick are
            // reachable without a long press.
            ContextMenu ctm = ContextMenuService.GetContextMenu(sender as DependencyObject);
            ctm.IsOpen = true;
        }

        // 编辑文本改变时处理
        private void txtContent_TextChanged(object sender, TextChangedEventArgs e)
        {
            // TextBox bindings normally update their source on lost focus. Pushing every change
            // keeps the view model's Text current for Post and ConfirmGoBack.
            var txtSayingContentTextBoxBindingExpression = (sender as TextBox).GetBindingExpression(TextBox.TextProperty);
            txtSayingContentTextBoxBindingExpression.UpdateSource();
            // Shows the count against the limit. For example, 12 characters with a MaxLength of
            // 140 shows 12/140.
            this.txbLengthIndicator.Text = string.Format("{0}/{1}", this.txtContent.Text.Length, this.txtContent.MaxLength);
        }

        // 当文本内容超过一页可显示的，自动向下滚动查看
        private void txtContent_SizeChanged(Object sender, SizeChangedEventArgs e)
        {
            // Only growth scrolls. If the box grows by 20 pixels, the view scrolls down 20;
            // shrinking leaves the offset alone.
            double heightDiff = e.NewSize.Height - e.PreviousSize.Height;
            if (heightDiff > 0)
            {
                scvTextBox.ScrollToVerticalOffset(scvTextBox.VerticalOffset + heightDiff);
            }
        }

        // 尝试退回上一页后，是否确认放弃当前编辑的内容
        private bool ConfirmGoBack()
        {
            // 判断是否有未提交的内容
            if (this.imgPhotoAttachment.Source != null || this.m_NewStatusViewModel.Text != "")
            {
                // Returns true (stay on the page) only when there is content and the user picks
                // Cancel.
                if (MessageBox.Show("是否放弃未发布的内容吗？", "豆瓣说", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
                {
                    return true;
                }
            }

            // An empty draft, or choosing OK, returns false and lets navigation continue.
            return false;
        }
    }
}
