/*
 * Maps a boolean to a remote-audio header resource and back, with true giving the disable header
 * and everything else giving the enable header. This is the reverse pairing of the remote-input
 * and cursor converters, where true selects the enable or show header, so a maintainer copying
 * between them must keep the direction.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;

namespace ViewerUI.Views.Converters
{
    internal class BooleanToRemoteAudioHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Only a boxed true selects the disable header, while false, null and non-boolean
                // values get the enable header.
                if (value is bool && (bool)value)
                {
                    // Return a header to disable remote audio

                    return Application.Current.Resources["DisableRemoteAudioHeader"];
                }

                // Return a header to enable remote audio
                return Application.Current.Resources["EnableRemoteAudioHeader"];
            }
            catch (Exception e)
            {
                // The failure is logged, and the enable header is returned as the false-case
                // result.
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);

                // Return a header to enable remote audio
                return Application.Current.Resources["EnableRemoteAudioHeader"];
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Reference equality with the stored disable header is the only path to true.
                if (value is ResourceDictionary
                    && (ResourceDictionary)value ==
                    Application.Current.Resources["DisableRemoteAudioHeader"])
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
