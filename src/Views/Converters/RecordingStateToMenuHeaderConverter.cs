/*
 * Picks a session-recording menu header string from a boolean state. A true value gives the resume
 * header, false gives the pause header, and null or any non-boolean value gives the start header.
 * Each resource is returned as text through ToString.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ViewerUI.Services.Logging;

namespace ViewerUI.Views.Converters
{
    public class RecordingStateToMenuHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value is bool)
                {
                    bool state = (bool)value;

                    if (state)
                    {
                        return Application.Current.Resources["Header.SessionRecording.Resume"].ToString();
                    }
                    else
                    {
                        return Application.Current.Resources["Header.SessionRecording.Pause"].ToString();
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }
            // This line is reached both for a non-boolean value and after a logged exception, so
            // both cases show the start header.
            return Application.Current.Resources["Header.SessionRecording.Start"].ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
