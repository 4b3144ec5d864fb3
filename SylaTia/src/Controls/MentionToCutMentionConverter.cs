/*
 * A one-way binding converter: a Ref whose Text is null gets a fixed placeholder text written into
 * it, and the same Ref is returned. Any Ref that already has text, and any value that is not a
 * Ref, passes through unchanged. Converting back always throws NotSupportedException.
 */
using System;
using System.Windows.Data;
using SylaTia.Models;

namespace SylaTia.Controls
{
    public class MentionToCutMentionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Ref reference = value as Ref;

            if (reference != null)
            {
                if (reference.Text != null)
                {
                    return reference;
                }
                else
                {
                    // This writes into the bound object itself, so the text stays on the Ref after
                    // conversion.
                    reference.Text = "赞了这条我说";
                    return reference;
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
