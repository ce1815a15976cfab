/*
 * Turns a boolean binding value into one of two header resources looked up by key in the
 * application-wide resources, and turns a header back into a boolean. Convert and ConvertBack
 * share one rule: the unblank header stands for true, and anything else stands for false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;

namespace ViewerUI.Views.Converters
{
    internal class BooleanToBlackenScreenHeaderConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Only a boxed true picks the unblank header, while false, null and any
                // non-boolean value fall through to the blacken header.
                if (value is bool && (bool)value)
                {
                    // Return a header to clear the screen

                    return Application.Current.Resources["UnblankScreenHeader"];
                }

                // Return a header to blacken the screen
                return Application.Current.Resources["BlackenScreenHeader"];
            }
            catch (Exception e)
            {
                // A failure is logged, and the false-case header is still returned.
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);

                // Return a header to blacken the screen
                return Application.Current.Resources["BlackenScreenHeader"];
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // The == compares references because the right side is typed object, so only the
                // instance stored under the key maps back to true.
                if (value is ResourceDictionary
                    && (ResourceDictionary)value == Application.Current.Resources["UnblankScreenHeader"])
                {
                    return true;
                }

                return false;
            }
            catch (Exception e)
            {
                // Failures go to the crash handler with a request to relaunch the UI, and false is
                // returned.
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
                return false;
            }
        }
    }
}
