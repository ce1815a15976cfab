/*
 * Captures the screen area under the rendering engine window as a bitmap and shows it in a
 * Screenshot dialog, in two phases linked by the Image property. Execute checks the TakeScreenShot
 * license, waits briefly and hides any open Notification window. It then grabs the pixels,
 * restores the notification and, if this viewer has control, sends a SCREENSHOT command to the
 * rendering engine. The dialog opens only when the message processor raises TakeScreenshot, and it
 * shows whatever Image holds at that moment. License and control failures lead to a restriction
 * notice or a ControlRestriction dialog.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Forms;
using ViewerUI.Dialogs;
using ViewerUI.Services.Communication;
using ViewerUI.Services.Communication.Formatter;
using ViewerUI.Native;
using ViewerUI.Services.Communication.Processor;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using System.Drawing.Imaging;
using ViewerUI.Models;
using ViewerUI.Models.LicenseDetails;
using System.Threading.Tasks;
using Application = System.Windows.Application;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace ViewerUI.ViewModels.Commands
{
    public class ScreenShotCommand : CommandBase
    {
        private readonly ChauffeurToRenderingEngine ChauffeurToRenderingEngine;
        private readonly CommToRenderingEngineFormatter CommToRenderingEngineFormatter;

        /// <summary>
        /// Handed on to each Screenshot dialog; never executed here.
        /// </summary>
        private readonly CommandBase CopyImageToClipboard;

        private readonly CommandBase ScreenShotSaveAs;

        private readonly ViewerPermissions ViewerPermissions;
        private readonly LicenseManager LicenseManager;
        private readonly CommandBase RequestControl;

        /// <summary>
        /// Source of the TakeScreenshot and UnsubscribeAllEvents events that the constructor
        /// subscribes to.
        /// </summary>
        private RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor { get; set; }
        /// <summary>
        /// Latest capture, written by Execute and read by the TakeScreenshot handler. It is null
        /// until the first Execute reaches the capture.
        /// </summary>
        private Bitmap Image { get; set; }

        public ScreenShotCommand(ChauffeurToRenderingEngine ChauffeurToRenderingEngine, CommToRenderingEngineFormatter CommToRenderingEngineFormatter, RenderingEngineMsgsProcessor RenderingEngineMsgsProcessor, CommandBase CopyImageToClipboard, CommandBase ScreenShotSaveAs, ViewerPermissions ViewerPermissions, LicenseManager LicenseManager, CommandBase RequestControl)
        {
            try
            {
                this.ChauffeurToRenderingEngine = ChauffeurToRenderingEngine;
                this.CommToRenderingEngineFormatter = CommToRenderingEngineFormatter;

                this.RenderingEngineMsgsProcessor = RenderingEngineMsgsProcessor;
                // From here on, this instance reacts to every TakeScreenshot event until
                // UnsubscribeAllEvents fires.
                this.RenderingEngineMsgsProcessor.TakeScreenshot += RenderingEngineMsgsProcessor_TakeScreenshot;
                this.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;

                this.CopyImageToClipboard = CopyImageToClipboard;
                this.ScreenShotSaveAs = ScreenShotSaveAs;

                this.ViewerPermissions = ViewerPermissions;
                this.LicenseManager = LicenseManager;
                this.RequestControl = RequestControl;
            }
            catch (Exception e)
            {
                Logger.Fatal("Fatal Error: " + e.StackTrace + "\nErrorMessage: " + e.Message);
            }

        }

        /// <summary>
        /// An open Screenshot dialog is brought forward and keeps its earlier image. Only when none
        /// is open is a new one built from Image.
        /// </summary>
        private void RenderingEngineMsgsProcessor_TakeScreenshot()
        {
            try
            {
                if (Application.Current.Windows.OfType<Screenshot>().Any())
                {
                    Application.Current.Windows.OfType<Screenshot>().First().Activate();
                    return;
                }
                ConstructScreenshotDialog(Image);
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        /// <summary>
        /// Detaches both handlers, this one included, so later processor events no longer reach
        /// this command.
        /// </summary>
        private void RenderingEngineMsgsProcessor_UnsubscribeAllEvents()
        {
            try
            {
                RenderingEngineMsgsProcessor.TakeScreenshot -= RenderingEngineMsgsProcessor_TakeScreenshot;
                RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
            }
            catch (Exception ex)
            {
                Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
            }
        }

        /// <summary>
        /// Copies the screen pixels inside the rendering engine window's rectangle, rescaling the
        /// rectangle when the main window is on a non-primary monitor.
        /// </summary>
        private Bitmap GetCurrentImageBitmap()
        {
            try
            {
                Logger.Info("Generating screenshot image");

                // GetWindowRect gives the window bounds in screen coordinates, and the top-left
                // corner becomes the capture origin.
                NativeMethods.GetWindowRect((Application.Current.MainWindow.DataContext as MainViewModel).RenderingEngineHandle, out NativeMethods.RECT bounds);

                Point p = new System.Drawing.Point(bounds.m_left, bounds.m_top);
                int width = bounds.m_right - bounds.m_left;
                int height = bounds.m_bottom - bounds.m_top;

                // Check about resolution mismatch and mixed dpi scales for multiple monitors
                var screen = Screen.FromHandle(new WindowInteropHelper(Application.Current.MainWindow).Handle);
                // The monitor is the one holding most of the main window, not the rendering engine
                // window. On the primary monitor the rectangle is used unscaled.
                if (!screen.Primary)
                {
                    NativeMethods.DEVMODE physicalSettingsofMonitor = new NativeMethods.DEVMODE();
                    // EnumDisplaySettings needs dmSize set to the structure size. Mode -1 asks for
                    // the current mode, whose dmPelsWidth is the physical pixel width.
                    physicalSettingsofMonitor.dmSize = (short)Marshal.SizeOf(typeof(NativeMethods.DEVMODE));

                    NativeMethods.EnumDisplaySettings(screen.DeviceName, -1, ref physicalSettingsofMonitor);

                    // Physical pixels per WPF unit on the primary monitor; for example, 2880
                    // pixels over 1920 units gives 1.5.
                    double ScaleOfPrimary = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / System.Windows.SystemParameters.PrimaryScreenWidth;
                    // The ratio used below reduces to dmPelsWidth / screen.Bounds.Width. For
                    // example, a Bounds width of 1280 with dmPelsWidth 1920 gives 2.25 / 1.5 =
                    // 1.5, and equal widths give 1, leaving the rectangle unchanged.
                    double ScaleofCapturedMonitor = ((ScaleOfPrimary / screen.Bounds.Width) * physicalSettingsofMonitor.dmPelsWidth);

                    // Origin and size are all scaled by that ratio and truncated by the int casts;
                    // for example, x = 1001 at 1.5 becomes 1501.
                    int x = (int)(p.X * (ScaleofCapturedMonitor / ScaleOfPrimary));
                    int y = (int)(p.Y * (ScaleofCapturedMonitor / ScaleOfPrimary));

                    p = new System.Drawing.Point(x, y);
                    width = (int)(width * (ScaleofCapturedMonitor / ScaleOfPrimary));
                    height = (int)(height * (ScaleofCapturedMonitor / ScaleOfPrimary));
                }// Mismatch Check Ends
                
                // A zero or negative width or height throws here, and the catch then returns a
                // blank one-pixel bitmap.
                Bitmap bmpScreenshot = new Bitmap(width, height);
                using Graphics g = Graphics.FromImage(bmpScreenshot);
                // Copies the screen block starting at p into the bitmap's top-left corner.
                g.CopyFromScreen(p, new System.Drawing.Point(0, 0),new Size(width, height));
                return bmpScreenshot;
            }
            catch (Exception e)
            {
                Logger.Fatal("Fatal Error: " + e.StackTrace +"\nErrorMessage: " + e.Message);
                // Callers always get a bitmap back, never null, even when the capture fails. A
                // bitmap needs at least one pixel each way.
                return new Bitmap(1,1);
            }
        }

        /// <summary>
        /// Modeless and owned by the main window; the bitmap and both commands pass straight to the
        /// dialog.
        /// </summary>
        private void ConstructScreenshotDialog(System.Drawing.Bitmap Image)
        {
            try
            {
                Logger.Info("Constructing screenshot dialog");
                new Screenshot(Image, CopyImageToClipboard, ScreenShotSaveAs)
                {
                    Owner = Application.Current.MainWindow
                }.Show();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        public override async void Execute(object parameter)
        {
            try
            {
                Logger.Info("ScreenShotCommand clicked: ");
                LicenseManager.CheckIfFeatureAvailable(FeaturesList.TakeScreenShot, out bool IsFeatureAvailable, out bool IsFeatureRestrictedByAdmin);
                if (IsFeatureAvailable)
                {
                    // Waits 150 ms before capturing, and the await leaves the UI thread free
                    // during the wait.
                    await Task.Delay(150);
                    Notification no = null;
                    // Only the first Notification window is hidden, which keeps it out of the
                    // capture, and it is shown again right after.
                    if (Application.Current.Windows.OfType<Notification>().Any())
                    {
                        no = Application.Current.Windows.OfType<Notification>().First();
                        no.Hide();
                    }
                    // The capture runs before the control check, so Image is replaced even when no
                    // SCREENSHOT message follows. A failed capture stores a 1x1 bitmap.
                    Image = GetCurrentImageBitmap();
                    if (no != null) no.Show();
                    // Only with control is the message sent; the dialog itself opens later, from
                    // the TakeScreenshot handler.
                    if (ViewerPermissions.CheckIfControlAvailable())
                    {
                        string screenshotMsg = CommToRenderingEngineFormatter.FormOnCommandClickProtocol(COMMAND.SCREENSHOT);
                        ChauffeurToRenderingEngine.SendMsgToRenderingEngine(screenshotMsg);
                    }
                    else
                    {
                        ShowControlRestrictionDialog();
                    }
                }
                else
                {
                    NotifyFeatureRestriction(IsFeatureRestrictedByAdmin);
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void NotifyFeatureRestriction(bool IsFeatureRestrictedByAdmin)
        {
            try
            {
                if (IsFeatureRestrictedByAdmin)
                {
                    // Admin restriction: only the feature name fills the format string, with no
                    // link.
                    string FeatureRestrictedMessage = string.Format(Application.Current.Resources["FeatureRestrictionDueToAdminRestriction"].ToString(), LicenseManager.GetFeatureName(FeaturesList.TakeScreenShot));
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, FeatureRestrictedMessage);
                }
                else
                {
                    // Plan restriction: the feature name and edition name are the format
                    // arguments, and the UpgradePlan link is attached.
                    string FeatureRestrictedMessage = string.Format(Application.Current.Resources["FeatureRestrictionDueToSubscriptionPlan"].ToString(), LicenseManager.GetFeatureName(FeaturesList.TakeScreenShot), LicenseManager.GetEditionName());
                    (Application.Current.MainWindow.DataContext as MainViewModel).NotifyUser(NotificationSeverity.Failure, FeatureRestrictedMessage, HyperlinkID.UpgradePlan);
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private void ShowControlRestrictionDialog()
        {
            try
            {
                // Reuses an open ControlRestriction window instead of opening a second one.
                if (Application.Current.Windows.OfType<ControlRestriction>().Any())
                {
                    Application.Current.Windows.OfType<ControlRestriction>().First().Activate();
                    return;
                }
                new ControlRestriction(RequestControl)
                {
                    Owner = Application.Current.MainWindow
                }.Show();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
