/*
 * Holds two converters. The first maps a boolean to Visibility in the reverse of the usual way,
 * hiding the element when true. The second is a multi-value converter that reduces two bound
 * values to their logical AND. Neither throws to the binding: the first falls back to Visible and
 * the second falls back to false. Both send ConvertBack errors to the crash handler with a request
 * to relaunch the UI.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;

namespace ViewerUI.Views.Converters
{
    internal class InverseBooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Only a boxed true collapses the element, while false, null and non-boolean
                // values leave it Visible.
                if (value is bool && (bool)value)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
            catch (Exception e)
            {
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
                return Visibility.Visible;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Only Collapsed maps back to true, so Hidden reads as false and a round trip
                // turns Hidden into Visible.
                if (value is Visibility && (Visibility)value == Visibility.Collapsed)
                {
                    return true;
                }

                return false;
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
                return false;
            }
        }
    }


    /// <summary>
    /// Gives true only when there are at least two values and the text of the first two both parse
    /// as true. For example, {true, true} gives true, while {true, null} throws on ToString, is
    /// logged and gives false.
    /// </summary>
    public class ShowToolbarPopUpIsOpenConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (values.Length >= 2
                    && bool.TryParse(values[0].ToString(), out var areControlsDisplayed)
                    && bool.TryParse(values[1].ToString(), out var isMouseEnteredInBottomPanel))
                {
                    // Apply logical AND to both conditions
                    return areControlsDisplayed && isMouseEnteredInBottomPanel;
                }
            }
            catch (Exception ex)
            {
                Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
            }

            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            try
            {
                // Returning Binding.DoNothing for both sources keeps the target from writing back
                // to either one.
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
