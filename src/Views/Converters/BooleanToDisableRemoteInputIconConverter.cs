/*
 * Converts a boolean to one of two DrawingImage icons from the application-wide resources and
 * back. A true value gives the enable-remote-input icon and anything else gives the disable icon,
 * while ConvertBack returns true only for the exact enable icon instance. Errors in Convert are
 * logged, and errors in ConvertBack go to the crash handler.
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
    internal class BooleanToDisableRemoteInputIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A value of false, null or a non-boolean value falls through to the disable icon
                // below.
                if (value is bool && (bool)value)
                {
                    // Return an icon to enable remote input

                    return Application.Current.Resources["EnableRemoteInputDrawingImage"];
                }

                // Return an icon to disable remote input
                return Application.Current.Resources["DisableRemoteInputDrawingImage"];
            }
            catch (Exception e)
            {
                // The false-case icon is returned after logging so the control keeps an image.
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);

                // Return an icon to disable remote input
                return Application.Current.Resources["DisableRemoteInputDrawingImage"];
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Reference comparison is used because the right side is typed object, so only the
                // stored resource instance maps back to true.
                if (value is DrawingImage
                    && (DrawingImage)value == Application.Current.Resources["EnableRemoteInputDrawingImage"])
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
