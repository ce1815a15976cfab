/*
 * Chooses between two icon resources from a boolean. A false value gives the recording-in-progress
 * image, while true, null or any other value gives the monitor image. ConvertBack mirrors this and
 * turns only that exact recording image instance back into false.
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
    public class SessionRecordingIconVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value is bool)
                {
                    bool state = (bool)value;

                    // The test is inverted: false, not true, selects the recording image.
                    if (!state)
                    {
                        return Application.Current.Resources["RecordingInProgressDrawingImage"];
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
            return Application.Current.Resources["MonitorDrawingImage"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // The pattern match binds the image, and == then compares its reference with the
                // resource instance stored under the key.
                if (value is DrawingImage drawingImage
                    && drawingImage == Application.Current.Resources["RecordingInProgressDrawingImage"])
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, null);
            }

            return true;
        }
    }
}
