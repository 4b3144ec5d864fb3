/*
 * Turns a bound User into the address of its people page, using Uid where it is not an empty
 * string and Id otherwise. A null value is passed through unchanged, and converting back always
 * throws NotSupportedException.
 */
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
                string peoplePageUrl = "http://www.garmelia.com/people/";
                User user = value as User;
                // Only an exactly empty Uid falls back to Id.
                if (user.Uid != "")
                {
                    return peoplePageUrl + user.Uid;
                }
                else
                {
                    return peoplePageUrl + user.Id;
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
