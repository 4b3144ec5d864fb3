/*
 * Sets up the application. It hooks the global exception handler and loads the XAML resources,
 * then overwrites the colours of existing brushes with those from a theme dictionary before it
 * builds the navigation frame. The frame is created up front but becomes the root visual only on
 * its first completed navigation, so the splash screen stays until a page is ready. Startup also
 * asks the data service whether an account is authenticated and, if one is, reads the shared
 * timeline view model.
 */
using System;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using SylaTia.Services;
using SylaTia.Views;
using SylaTia.ViewModels;
using System.Windows.Media;
using System.Collections;

namespace SylaTia
{
    public partial class App : Application
    {
        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// Constructor for the Application object.
        /// </summary>
        public App()
        {
            // Global handler for uncaught exceptions. 
            UnhandledException += Application_UnhandledException;

            // Standard Silverlight initialization
            InitializeComponent();

            // This must run after InitializeComponent, which fills Application.Current.Resources
            // from App.xaml. It must also run before the frame exists, so the first page already
            // renders with the replaced colours.
            MergeCustomColors();

            // Phone-specific initialization
            InitializePhoneApplication();

            // Show graphics profiling information while debugging.
            if (Debugger.IsAttached)
            {
                // Display the current frame rate counters.
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                // Disable the application idle detection by setting the UserIdleDetectionMode property of the
                // application's PhoneApplicationService object to Disabled.
                // Caution:- Use this under debug mode only. Application that disables user idle detection will continue to run
                // and consume battery power when the user is not using the phone.
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }
        }

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Without a debugger nothing happens here, and the failure is not marked handled.
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Without a debugger the exception is not marked handled, so Silverlight's default
            // handling still ends the application.
            if (Debugger.IsAttached)
            {
                // An unhandled exception has occurred; break into the debugger
                Debugger.Break();
            }
        }

        #region Phone application initialization

        // Avoid double-initialization
        private bool phoneApplicationInitialized = false;

        // Do not add any additional code to this method
        private void InitializePhoneApplication()
        {
            // This guard keeps a second call from creating another frame or attaching the handlers
            // twice.
            if (phoneApplicationInitialized)
                return;

            // Create the frame but don't set it as RootVisual yet; this allows the splash
            // screen to remain active until the application is ready to render.
            RootFrame = new TransitionFrame();
            // CompleteInitializePhoneApplication sets RootVisual on the first Navigated event and
            // then unsubscribes itself, so this handler runs once.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // Handle navigation failures
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            phoneApplicationInitialized = true;

            // When the data service reports an authenticated account, TimelineViewModel.Instance
            // is read during startup. This is the same shared view model that TimelinePage binds
            // to. Without an account it is not touched here.
            if (DBSDataServices.Instance.IsAuthenticated)
            {
                var timelineViewModel = TimelineViewModel.Instance;
            }
        }

        // Do not add any additional code to this method
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // Set the root visual to allow the application to render
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // Remove this handler since it is no longer needed
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }
        #endregion

        /// <summary>
        /// This copies colours rather than replacing brushes. Each matching brush already in the
        /// application resources keeps its identity and only its Color changes, so styles and
        /// controls that refer to that brush show the new colour.
        /// </summary>
        private void MergeCustomColors()
        {
            ResourceDictionary wrapperDictionary = new ResourceDictionary();
            // This is a component path to ThemeResources.xaml inside the SylaTia.Styles assembly.
            string uriString = "/SylaTia.Styles;component/ThemeResources.xaml";
            ResourceDictionary customDictionary = new ResourceDictionary
            {
                // Load the dictionary using the path of the compiled XAP assembly.
                Source = new Uri(uriString, UriKind.Relative)
            };
            
            // The loaded dictionary is wrapped as the only merged dictionary of an empty one, so
            // MergedDictionaries[0] below is exactly the theme dictionary.
            wrapperDictionary.MergedDictionaries.Add(customDictionary);

            //merge resources
            ResourceDictionary resources = Application.Current.Resources;
            foreach(DictionaryEntry entry in wrapperDictionary.MergedDictionaries[0])
            {
                SolidColorBrush newColorBrush = entry.Value as SolidColorBrush;
                SolidColorBrush oldColorBrush = resources[entry.Key] as SolidColorBrush;
                // An entry is applied only when both the theme value and the application resource
                // under the same key are SolidColorBrush. Gradient brushes, plain colours and any
                // other resource types on either side are skipped.
                if (oldColorBrush != null && newColorBrush != null)
                {
                    oldColorBrush.Color = newColorBrush.Color;
                }
            }
        }
    }

}
