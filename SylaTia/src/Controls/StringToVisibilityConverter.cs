/*
 * Converts any bound value into a Visibility. The element is collapsed when the value is null or
 * its text is empty, and shown otherwise.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SylaTia.Controls
{
    /// <summary>
    /// 将字符串转成Visibility类型
    /// </summary>
    public class StringToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }
            else
            {
                // Any non-null object is tested through ToString. A whitespace string such as " "
                // still counts as text and gives Visible.
                if (value.ToString() == "")
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns the enum name, for example "Collapsed", not the original string.
            return ((Visibility)value).ToString();
        }
    }
}
