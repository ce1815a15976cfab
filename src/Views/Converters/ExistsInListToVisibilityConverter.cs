/*
 * Shows an element only when the bound list of strings contains the converter parameter as text. A
 * null value or parameter, a value that is not a List<string>, or a missing entry all give
 * Collapsed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ViewerUI.Services.Logging;

namespace ViewerUI.Views.Converters
{
    public class ExistsInListToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null || parameter == null)
                {
                    return Visibility.Collapsed;
                }

                // A non-string parameter is compared by its ToString text, so a parameter of 5
                // matches the entry "5".
                string parameterString = parameter.ToString();

                // Contains uses ordinal, case-sensitive string equality. A value of another type
                // makes the as cast yield null, the call throw, and the catch below return
                // Collapsed.
                if ((value as List<string>).Contains(parameterString))
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }

            catch (Exception e)
            {
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
