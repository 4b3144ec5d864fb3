using System;
using System.Windows.Data;
using SylaTia.Models;
using SylaTia.Utils;
using System.Windows;
using SylaTia.ViewModels;

namespace SylaTia.Controls
{
    public class UserToUserHomepageConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                string user = "http://www.garmelia.com/people/";
                User u = value as User;
                if (u.Uid != "")
                {
                    return user + u.Uid;
                }
                else
                {
                    return user + u.Id;
                }
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }


}
