using System;
using System.Globalization;
using System.Windows.Data;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;

namespace ViewerUI.Views.Converters
{
    public class VerticalOffsetConvertor : IValueConverter
    {
        /// <summary>
        /// Halves the value and subtracts 20, so 300 gives 130; a non-double value throws on the
        /// unbox, is logged, and gives 0.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                return ((double)value / 2) - 20;
            }
            catch (Exception e)
            {
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
                return 0;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {

            try
            { 
                // Inverse of Convert: 130 gives (130 + 20) * 2 = 300.
                return (System.Convert.ToDouble(value) + 20) * 2;
            }
            catch (Exception e)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, e);
                return 0;
            }
        }
    }
}
