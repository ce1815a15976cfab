/*
 * Maps a boolean to Visibility and back. A true value gives Visible, and every other input,
 * including null, a non-boolean or a logged exception, gives Collapsed, which unlike Hidden gives
 * up the element's layout space.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;

namespace ViewerUI.Views.Converters
{
    public class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value is bool && (bool)value)
                {
                    return Visibility.Visible;
                }
            }
            catch (Exception e)
            {
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Only Visible maps back to true, so Hidden and Collapsed both give false and a
                // round trip of Hidden comes back as Collapsed.
                if (value is Visibility && (Visibility)value == Visibility.Visible)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
            }

            return false;
        }
    }
}
