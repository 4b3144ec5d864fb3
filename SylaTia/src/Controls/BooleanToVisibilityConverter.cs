/*
 * Converts a bool binding value into a Visibility: a false value shows the element and a true
 * value collapses it.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace SylaTia.Controls
{
    /// <summary>
    /// 将成员为Boolean类型的数据绑定变换为Visibility类型对象
    /// </summary>
    public class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // For example, true gives Collapsed and false gives Visible. A null or non-bool value
            // fails the cast.
            return (bool)value ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Collapsed maps back to true. Visible maps to false.
            return (Visibility)value == Visibility.Collapsed ? true : false;
        }
    }
}
