/*
 * Chooses between two header resources by key from a boolean and converts a header back to a
 * boolean. A true value gives the enable header, and every other input gives the disable header;
 * in reverse, only the enable header instance gives true.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;

namespace ViewerUI.Views.Converters
{
    internal class BooleanToDisableRemoteInputHeaderConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A value of false, null or any non-boolean value skips this branch and gets the
                // disable header.
                if (value is bool && (bool)value)
                {
                    // Return a header to enable remote input

                    return Application.Current.Resources["EnableRemoteInputHeader"];
                }

                // Return a header to disable remote input
                return Application.Current.Resources["DisableRemoteInputHeader"];
            }
            catch (Exception e)
            {
                // The failure is logged, and the false-case header is returned so the menu still
                // has a header.
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);

                // Return a header to disable remote input
                return Application.Current.Resources["DisableRemoteInputHeader"];
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // The header must be a ResourceDictionary and the same object as the resource,
                // because == here compares references to an object-typed value.
                if (value is ResourceDictionary
                    && (ResourceDictionary)value == Application.Current.Resources["EnableRemoteInputHeader"])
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
