/*
 * Maps a boolean to a give-up-control or request-control DrawingImage from the application-wide
 * resources and back. A true value gives the give-up icon and anything else gives the request
 * icon, and in reverse only the give-up icon instance maps to true. Errors are logged in Convert
 * and passed to the crash handler in ConvertBack.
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
    internal class BooleanToRequestControlIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Null and non-boolean values are treated as false and get the request icon.
                if (value is bool && (bool)value)
                {
                    // Return an icon to give up control
                    return Application.Current.Resources["GiveUpControlDrawingImage"];
                }

                // Return an icon to request control
                return Application.Current.Resources["RequestControlDrawingImage"];
            }
            catch (Exception e)
            {
                // The request icon is returned after logging so the control keeps an image.
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);

                // Return an icon to request control
                return Application.Current.Resources["RequestControlDrawingImage"];
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Only the exact resource instance counts, because == compares references against
                // an object-typed value.
                if (value is DrawingImage
                    && (DrawingImage)value == Application.Current.Resources["GiveUpControlDrawingImage"])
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
