/*
 * Reduces two bound values in a multi-binding to one boolean that is true only when both read as
 * true. Each value is turned to text and parsed, so a boxed bool and a string such as "true" are
 * both accepted. The reverse direction leaves both sources untouched.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;

namespace ViewerUI.Views.Converters
{
    public class ElevateToAdminModeUserNameGuidePopupIsOpenConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // The result is false when there are fewer than two values or when the text is not
                // "true" or "false" in some letter case, and values after the second are ignored.
                // For example, {true, "False"} gives false.
                if (values.Length >= 2
                    && bool.TryParse(values[0].ToString(), out var isTimerRendering)
                    && bool.TryParse(values[1].ToString(), out var shouldShowUserNameGuidePopup))
                {
                    // Apply logical AND to both conditions
                    return isTimerRendering && shouldShowUserNameGuidePopup;
                }
            }
            catch (Exception ex)
            {
                // A null element makes ToString throw, and that is logged before false is
                // returned.
                Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
            }

            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            try
            {
                // Binding.DoNothing for both entries means a change on the target never writes
                // back to either source.
                return new object[] { Binding.DoNothing, Binding.DoNothing };
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
                return new object[] { Binding.DoNothing, Binding.DoNothing };
            }
        }
    }
}
