/*
 * Maps a boolean to one of two DrawingImage icons taken by key from the application-wide
 * resources, and maps an icon back to a boolean. Only the clear-screen icon stands for true in
 * both directions, and every other input falls to the blacken-screen icon or to false.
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
    internal class BooleanToBlackenScreenIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Only a boxed true selects the clear-screen icon, while false, null and
                // non-boolean values get the blacken-screen icon.
                if (value is bool && (bool)value)
                {
                    // Return an icon to clear the screen

                    return Application.Current.Resources["ClearScreenDrawingImage"];
                }

                // Return an icon to blacken the screen
                return Application.Current.Resources["BlackenScreenDrawingImage"];
            }
            catch (Exception e)
            {
                // The failure is logged, and the false-case icon is returned so the binding still
                // gets an image.
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);

                // Return an icon to blacken the screen
                return Application.Current.Resources["BlackenScreenDrawingImage"];
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // The == is a reference comparison against the resource object, so an
                // equal-looking but separate DrawingImage gives false.
                if (value is DrawingImage
                    && (DrawingImage)value == Application.Current.Resources["ClearScreenDrawingImage"])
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
