/*
 * Maps a boolean to a show- or hide-cursor DrawingImage from the application-wide resources and
 * back, keeping one rule both ways: the show icon stands for true and everything else stands for
 * false. A Convert error is logged and falls back to the hide icon, while a ConvertBack error goes
 * to the crash handler.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;

namespace ViewerUI.Views.Converters
{
    internal class BooleanToHideRemoteCursorIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Only a boxed true picks the show icon, while null and non-boolean values are
                // treated like false.
                if (value is bool && (bool)value)
                {
                    // Return an icon to show remote Cursor

                    return Application.Current.Resources["ShowRemoteCursorDrawingImage"];
                }

                // Return an icon to hide remote Cursor
                return Application.Current.Resources["HideRemoteCursorDrawingImage"];
            }
            catch (Exception e)
            {
                // The hide icon is returned after logging so the binding still receives an image.
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);

                // Return an icon to hide remote Cursor
                return Application.Current.Resources["HideRemoteCursorDrawingImage"];
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A DrawingImage that is not the very resource instance under the key, even if it
                // draws the same, gives false.
                if (value is DrawingImage
                    && (DrawingImage)value == Application.Current.Resources["ShowRemoteCursorDrawingImage"])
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
