/*
 * Embeds an existing native window, given by its handle, in the WPF visual tree through HwndHost.
 * When WPF builds the host, the window's style is changed from a top-level window to a child
 * window and the window is reparented under the host's parent. When WPF tears the host down, that
 * same window is destroyed.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

using ViewerUI.Native;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;

namespace ViewerUI.Models
{
    public class ImageWindowHost : HwndHost
    {
        private readonly IntPtr RenderingEngineHandle = IntPtr.Zero;
        public ImageWindowHost(IntPtr NewRenderingEngineHandle)
        {
            try
            {
                RenderingEngineHandle = NewRenderingEngineHandle;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(
                CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            HandleRef handle;
            try
            {
                // With no handle nothing is restyled or reparented, and WPF receives an empty
                // handle.
                if (RenderingEngineHandle == IntPtr.Zero)
                {
                    return new HandleRef(this, IntPtr.Zero);
                }
                else
                {
                    Logger.Info("RE process obtained");
                    uint style = NativeMethods.GetWindowLong(RenderingEngineHandle, -16); // GWL_STYLE

                    style &= ~(uint)(0x00C00000 | 0x00040000); // WS_CAPTION | WS_THICKFRAME
                    style |= 0x40000000u; // WS_CHILD

                    // WS_POPUP cannot be combined with WS_CHILD. Example: style 0x80CF0000 becomes
                    // 0x800B0000 after the mask above, 0xC00B0000 with WS_CHILD, and 0x400B0000
                    // here.
                    if ((style & 0x80000000) != 0) // WS_POPUP bit
                    {
                        style &= 0x7FFFFFFF; // unsets bit 32
                    }

                    NativeMethods.SetWindowLong(RenderingEngineHandle, -16, style);
                    // The style is applied before SetParent, so the window is already a child when
                    // it is placed under the WPF parent.
                    NativeMethods.SetParent(RenderingEngineHandle, hwndParent.Handle);
                    InvalidateVisual();
                    handle = new HandleRef(this, RenderingEngineHandle);
                }
            }
            catch (Exception ex)
            {
                // A failure hands WPF an empty handle instead of a half-configured window.
                handle = new HandleRef(this, IntPtr.Zero);
                CrashHandler.Instance.HandleCrash(
                CrashHandlingArgument.RelaunchNewUI, ex);
            }
            return handle;
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            try
            {
                // Destroys by the stored handle; the hwnd argument is the same window when
                // BuildWindowCore returned it.
                NativeMethods.DestroyWindow(RenderingEngineHandle);
                //The RE handle will initally set to child window of viewer UI.so we are closing RE.
                Logger.Info("RE process destroyed");
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(
                CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
