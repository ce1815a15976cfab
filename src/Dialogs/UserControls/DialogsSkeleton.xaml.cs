/*
 * Supplies a reusable user control whose constructor only loads its XAML layout. Any failure there
 * goes to the crash handler with a request to relaunch the UI.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using ViewerUI.Services.CrashHandler;

namespace ViewerUI.Dialogs.UserControls
{
    /// <summary>
    /// Interaction logic for DialogsSkeleton.xaml
    /// </summary>
    public partial class DialogsSkeleton : UserControl
    {
        public DialogsSkeleton()
        {
            try
            {
                InitializeComponent();
            }
            catch(Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
