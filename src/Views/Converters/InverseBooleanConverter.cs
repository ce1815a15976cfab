/*
 * Negates a boolean in both directions, so one converter serves one-way and two-way bindings, but
 * only when the requested target type is exactly bool.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;

namespace ViewerUI.Views.Converters
{
    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A target type such as bool? or object fails this check and gets false whatever
                // the value is.
                if (targetType != typeof(bool))
                {
                    return false;
                }
                // Unboxing throws on null or a non-boolean value. Convert logs that and returns
                // false, while ConvertBack hands it to the crash handler.
                return !(bool)value;
            }
            catch (Exception e)
            {
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
                return false;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (targetType != typeof(bool))
                {
                    return false;
                }
                return !(bool)value;
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
                return false;
            }
        }
    }
}
