using System;
using System.Windows.Data;
using SylaTia.Models;

namespace SylaTia.Controls
{
    public class MentionToCutMentionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Ref Attachment = value as Ref;

            if (Attachment != null)
            {
                if (Attachment.Text != null)
                {
                    return Attachment;
                }
                else
                {
                    Attachment.Text = "赞了这条我说";
                    return Attachment;
                }
            }
            else
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
