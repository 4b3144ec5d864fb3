/*
 * Renders an IRichText value as one paragraph of text runs, images and hyperlinks inside the inner
 * rich text box. Setting Status runs the static change callback, which walks the value's pieces
 * through ForEachEntity. Plain text goes through AddRunToParagraph, which turns each 0xe335
 * character into a small image. Topics, URLs and mentions become accent-coloured links without
 * underlines, built by CreateHyperlink. The finished paragraph replaces whatever the box showed
 * before.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using SylaTia.Models;
using SylaTia.Views;
using System.Text;
using System.Windows.Media.Imaging;
using Uri = System.Uri;
namespace SylaTia.Controls
{
    public partial class HtmlTextBlock : UserControl
    {
        public static readonly DependencyProperty TextAlignmentProperty = DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(HtmlTextBlock), null);
        public TextAlignment TextAlignment
        {
            get { return (TextAlignment)GetValue(TextAlignmentProperty); }
            set { SetValue(TextAlignmentProperty, value); }
        }

        /// <summary>
        /// The change callback is the only place the content is rebuilt, so assigning a new value
        /// with the same RawText leaves the display untouched.
        /// </summary>
        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register("Status", typeof(IRichText), typeof(HtmlTextBlock), new PropertyMetadata(Status_PropertyChanged));

        public IRichText Status
        {
            get { return (IRichText)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        private static void Status_PropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var htmlTextBlock = (HtmlTextBlock)sender;
            var newIRich = args.NewValue as IRichText;
            var oldIRich = args.OldValue as IRichText;

            // A null value or empty text returns early and leaves the previously rendered
            // paragraph on screen rather than clearing it.
            if (newIRich == null || string.IsNullOrEmpty(newIRich.RawText)) return;

            // Skips the rebuild when only the object changed but its raw text did not.
            if (oldIRich != null && newIRich.RawText == oldIRich.RawText) return;
       
            Paragraph parag = new Paragraph();

            // All four callbacks append to the same paragraph, so inline order follows the order
            // in which ForEachEntity reports the pieces.
            newIRich.ForEachEntity(
                rawText => AddRunToParagraph(parag, rawText),
                topic => parag.Inlines.Add(CreateHyperlink(topic.Text, null)),
                urls =>
                {
                    // An empty URL still produces a styled link, only without a target.
                    Uri uri = string.IsNullOrEmpty(urls.Url) ? null : PagesUriHelper.GetWebBrowserPage(urls.Url);
                    parag.Inlines.Add(CreateHyperlink(urls.Url, uri));
                }, userMentions =>
                {
                    Uri uri = PagesUriHelper.GetPeoplePage(userMentions.Id);
                    parag.Inlines.Add(CreateHyperlink(userMentions.ScreenName, uri));
                });

            var textBlock = htmlTextBlock.txbInnerText;
            // Clearing first keeps a single paragraph in the box; without it each status change
            // would stack another block under the old one.
            textBlock.Blocks.Clear();
            textBlock.Blocks.Add(parag);
        }

        /// <summary>
        /// Scans the text one character at a time in two modes. Ordinary characters collect in sb.
        /// A 0xe335 character flushes sb as a Run and opens an inline container whose horizontal
        /// panel gets one image per consecutive 0xe335. The next ordinary character closes the
        /// container and starts a fresh sb. Example: "ab", two 0xe335, then "c" gives Run "ab", one
        /// container holding two images, then Run "c".
        /// </summary>
        private static string AddRunToParagraph(Paragraph parag,string rawText)
        {
            bool isInEmojitiles = false;
            StringBuilder sb=new StringBuilder();
            InlineUIContainer emojitilesImageContainer=null;
            StackPanel stackPanel=null;
            foreach (var c in rawText)
            {
                if (isInEmojitiles)//是否已经在表情区域中
                {
                    if (c == 0xe335)//分隔符继续添加
                    {
                        AddEmojitilesImage(stackPanel);
                    }
                    else//非分隔符表示已出表情区域
                    {
                        if (emojitilesImageContainer != null)
                        {
                            parag.Inlines.Add(emojitilesImageContainer);
                            emojitilesImageContainer = null;
                        }
                        sb = new StringBuilder();
                        sb.Append(c);
                        isInEmojitiles = false;
                    }
                   
                }
                else//不在表情区域
                {
                    if (c == 0xe335)//表情区域开始
                    {
                        if (sb.Length>0)
                        {
                            //先把非表情部分作为一个run添加
                            parag.Inlines.Add(new Run() { Text=sb.ToString()}); 
                        }
                        //将表情部分作为一个图像容器添加
                        if (emojitilesImageContainer==null)
                        {
                            stackPanel = new StackPanel();
                            stackPanel.Orientation = Orientation.Horizontal;
                            emojitilesImageContainer = new InlineUIContainer();
                            emojitilesImageContainer.Child = stackPanel;
                        }
                        AddEmojitilesImage(stackPanel);
                        isInEmojitiles = true;
                    }
                    else
                    {
                        sb.Append(c);//非表情区域，则先作为string存储
                    }
                }
            }
			// Flushes whatever is still pending at the end: the open image container if the text
			// ended on 0xe335 characters, otherwise any collected text.
			if(isInEmojitiles)
			{
				if (emojitilesImageContainer != null)
				{
			    	parag.Inlines.Add(emojitilesImageContainer);
				}
			}
            else if (sb.Length > 0)
            {
                //先把非表情部分作为一个run添加
                parag.Inlines.Add(new Run() { Text = sb.ToString() }); 
            }
            return rawText;
        }

        private static void AddEmojitilesImage(StackPanel emojitilesPanel)
        {
            var img = new Image();
            // Every 0xe335 character gets the same 20 by 20 image, loaded from a path relative to
            // the application package.
            img.Source = new BitmapImage(new Uri("/Images/emojitiles/star.png", UriKind.Relative));
            img.Width = 20;
            img.Height = 20;
            emojitilesPanel.Children.Add(img);
        }

        public HtmlTextBlock()
        {
            this.InitializeComponent();
            this.Loaded+= HtmlTextBlock_Loaded;

            //用于metro下对日 记式样文本设置不同字号，否则会太大
            this.txbInnerText.FontSize = (double)this.Resources["PhoneFontSizeMedium"];
        }

        void HtmlTextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            // Makes bindings inside the inner box resolve against this control's own properties,
            // such as TextAlignment.
            txbInnerText.DataContext = this;
        }

        private static Hyperlink CreateHyperlink(string text, Uri uri)
        {
            var hyperlink = new Hyperlink();
            hyperlink.Inlines.Add(text);
            hyperlink.NavigateUri = uri;

            hyperlink.Foreground = Application.Current.Resources["PhoneAccentBrush"] as Brush;
            hyperlink.MouseOverForeground = Application.Current.Resources["CustomPhoneAccentHoverBrush"] as Brush;
            // Underlines are removed in both the normal and the hover state, so colour alone marks
            // a link.
            hyperlink.TextDecorations = null;
            hyperlink.MouseOverTextDecorations = null;
            return hyperlink;
        }



       
    }
}
