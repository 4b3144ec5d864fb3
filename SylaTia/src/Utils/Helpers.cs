/*
 * Small helpers for the phone pages: the app's version number, values read from a page's
 * navigation query, app bar buttons and menu items, and clearing the back stack.
 */
using System;
using System.Reflection;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace SylaTia.Utils
{
    public static class Helpers
    {
        #region Version

        /// <summary>
        /// The version of the app's assembly, such as "1.0.0.0". Assembly.GetName() is not allowed
        /// for user code on the phone, so it is read from the assembly's full name.
        /// </summary>
        public static string GetVersionNumber()
        {
            string fullName = Assembly.GetExecutingAssembly().FullName;
            foreach (string part in fullName.Split(','))
            {
                string trimmedPart = part.Trim();
                if (trimmedPart.StartsWith("Version=", StringComparison.Ordinal))
                {
                    return trimmedPart.Substring("Version=".Length);
                }
            }
            return "";
        }

        #endregion

        #region Query string

        /// <summary>
        /// The query value for key, or "" when the query does not hold the key.
        /// </summary>
        public static string GetStringValueFromQueryString(NavigationContext context, string key)
        {
            string value;
            if (context.QueryString.TryGetValue(key, out value) && value != null)
            {
                return value;
            }
            return "";
        }

        /// <summary>
        /// The query value for key as a number, or 0 when the key is absent or its value does not
        /// parse.
        /// </summary>
        public static ulong GetUlongValueFromQueryString(NavigationContext context, string key)
        {
            ulong value;
            if (ulong.TryParse(GetStringValueFromQueryString(context, key), out value))
            {
                return value;
            }
            return 0;
        }

        #endregion

        #region Application bar

        /// <summary>
        /// Adds a button to the page's own app bar, making the bar first when the page has none.
        /// </summary>
        public static ApplicationBarIconButton CreateApplicationBarIconButton(this PhoneApplicationPage page, string text, string iconUri, EventHandler click)
        {
            if (page.ApplicationBar == null)
            {
                page.ApplicationBar = new ApplicationBar();
            }
            return page.CreateApplicationBarIconButton(page.ApplicationBar, text, iconUri, click);
        }

        /// <summary>
        /// Adds a button to the given app bar. iconUri is a path relative to the app's root.
        /// </summary>
        public static ApplicationBarIconButton CreateApplicationBarIconButton(this PhoneApplicationPage page, IApplicationBar bar, string text, string iconUri, EventHandler click)
        {
            ApplicationBarIconButton button = new ApplicationBarIconButton(new Uri(iconUri, UriKind.Relative));
            button.Text = text;
            button.Click += click;
            bar.Buttons.Add(button);
            return button;
        }

        /// <summary>
        /// Adds a menu item to the given app bar.
        /// </summary>
        public static ApplicationBarMenuItem CreateApplicationBarMenuItem(this PhoneApplicationPage page, IApplicationBar bar, string text, EventHandler click)
        {
            ApplicationBarMenuItem menuItem = new ApplicationBarMenuItem(text);
            menuItem.Click += click;
            bar.MenuItems.Add(menuItem);
            return menuItem;
        }

        #endregion

        #region Navigation

        /// <summary>
        /// Removes every entry of the back stack.
        /// </summary>
        public static void ClearNavigationHistory(this NavigationService navigationService)
        {
            while (navigationService.CanGoBack)
            {
                navigationService.RemoveBackEntry();
            }
        }

        #endregion
    }
}
