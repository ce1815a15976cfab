/*
 * Maps a boolean to a show- or hide-cursor header resource and maps the header back. A true value
 * gives the show header, and false, null or a non-boolean value gives the hide header; in reverse,
 * only the very show header resource yields true.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;

namespace ViewerUI.Views.Converters
{
    internal class BooleanToHideRemoteCursorHeaderConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A boxed true is required, so a string such as "true" still selects the hide
                // header.
                if (value is bool && (bool)value)
                {
                    // Return a header to show remote Cursor

                    return Application.Current.Resources["ShowRemoteCursorHeader"];
                }

                // Return a header to hide remote Cursor
                return Application.Current.Resources["HideRemoteCursorHeader"];
            }
            catch (Exception e)
            {
                // After logging, the false-case header is returned.
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);

                // Return a header to hide remote Cursor
                return Application.Current.Resources["HideRemoteCursorHeader"];
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // The right side is typed object, so == checks that both references are the same
                // resource instance, not that their contents match.
                if (value is ResourceDictionary
                    && (ResourceDictionary)value == Application.Current.Resources["ShowRemoteCursorHeader"])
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
