/*
 * Maps a boolean to a give-up-control or request-control header resource and back. A true value
 * gives the give-up header, and every other input gives the request header. ConvertBack returns
 * true only when handed the same ResourceDictionary instance stored under the give-up key.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;

namespace ViewerUI.Views.Converters
{
    internal class BooleanToRequestControlHeaderConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A value of false, null or any non-boolean value leaves this branch untaken, so
                // the request header is returned.
                if (value is bool && (bool)value)
                {
                    // Return a header to give up control

                    return Application.Current.Resources["GiveUpControlHeader"];
                }

                // Return a header to request control
                return Application.Current.Resources["RequestControlHeader"];
            }
            catch (Exception e)
            {
                // The failure is logged, and the request header is returned as the false-case
                // result.
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);

                // Return a header to request control
                return Application.Current.Resources["RequestControlHeader"];
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Equality here is by reference, because the right-hand side is typed object.
                if (value is ResourceDictionary
                    && (ResourceDictionary)value == Application.Current.Resources["GiveUpControlHeader"])
                {
                    return true;
                }

                return false;
            }
            catch (Exception e)
            {
                // The crash handler is asked to relaunch the UI, and false is returned.
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
                return false;
            }
        }
    }
}
