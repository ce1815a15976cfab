/*
 * Maps a boolean to a remote-audio DrawingImage from the application-wide resources and back. A
 * true value gives the disable icon and anything else gives the enable icon, and in reverse only
 * the disable icon instance gives true. Convert logs errors and returns the enable icon, while
 * ConvertBack sends errors to the crash handler.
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
    internal class BooleanToRemoteAudioIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Here true selects the disable icon, which is the reverse of the remote-input
                // icon converter's pairing.
                if (value is bool && (bool)value)
                {
                    // Return an icon to disable remote audio
                    return Application.Current.Resources["DisableRemoteAudioDrawingImage"];
                }

                // Return an icon to enable remote audio
                return Application.Current.Resources["EnableRemoteAudioDrawingImage"];
            }
            catch (Exception e)
            {
                // The enable icon, which is the false-case result, is returned after logging.
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);

                // Return an icon to enable remote audio
                return Application.Current.Resources["EnableRemoteAudioDrawingImage"];
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // The == compares references to the object-typed resource, so only that exact
                // instance maps back to true.
                if (value is DrawingImage
                    && (DrawingImage)value ==
                    Application.Current.Resources["DisableRemoteAudioDrawingImage"])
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
