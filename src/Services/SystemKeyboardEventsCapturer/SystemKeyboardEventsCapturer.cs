using System;
using System.Diagnostics;
using ViewerUI.Native;
using ViewerUI.ViewModels;
using ViewerUI.Services.Logging;
using ViewerUI.Services.CrashHandler;

namespace ViewerUI.Services.SystemKeyboardEventsCapturer
{
    /// <summary>
    /// A low-level keyboard hook that hands every key press and release to the main view model.
    /// Caps Lock always goes on to the local system as well; any other key that the view model
    /// handled goes no further. Alt combinations arrive as system keys and are sent by the hot-key
    /// method.
    /// </summary>
    public static class SystemKeyboardEventsCapturer
    {
        private const int WH_KEYBOARD_LL = 13;
        private const int WM_KEYUP = 0x0101;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;
        private const int VK_CAPITAL = 0x14;

        private static IntPtr HookHandle = IntPtr.Zero;
        private static MainViewModel MainViewModel;
        // Kept in a field so the delegate handed to the system is not collected.
        private static readonly NativeMethods.LowLevelKeyboardProc HookProcedure = HandleKeyboardHook;

        public static void AttachKeyboardHook(MainViewModel MainViewModel)
        {
            try
            {
                SystemKeyboardEventsCapturer.MainViewModel = MainViewModel;
                if (HookHandle == IntPtr.Zero)
                {
                    HookHandle = NativeMethods.SetWindowsHookEx(WH_KEYBOARD_LL, HookProcedure, NativeMethods.GetModuleHandle(Process.GetCurrentProcess().MainModule.ModuleName), 0);
                    Logger.Info("Keyboard hook attached");
                }
            }
            catch (Exception Ex)
            {
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
            }
        }

        public static void DetachKeyboardHook()
        {
            try
            {
                if (HookHandle != IntPtr.Zero)
                {
                    NativeMethods.UnhookWindowsHookEx(HookHandle);
                    HookHandle = IntPtr.Zero;
                    Logger.Info("Keyboard hook detached");
                }
            }
            catch (Exception Ex)
            {
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
            }
        }

        private static IntPtr HandleKeyboardHook(int nCode, IntPtr wParam, IntPtr lParam)
        {
            try
            {
                if (nCode >= 0 && MainViewModel != null)
                {
                    int Message = wParam.ToInt32();
                    bool IsKeyUp = Message == WM_KEYUP || Message == WM_SYSKEYUP;
                    // The virtual key code is the first field of KBDLLHOOKSTRUCT.
                    int VirtualKeyCode = System.Runtime.InteropServices.Marshal.ReadInt32(lParam);

                    if (VirtualKeyCode == VK_CAPITAL)
                    {
                        _ = MainViewModel.HandleCapsLockPressedEvent(IsKeyUp, VirtualKeyCode);
                    }
                    else if (MainViewModel.HandleKeyboardEvent(IsKeyUp, VirtualKeyCode, Message == WM_SYSKEYDOWN || Message == WM_SYSKEYUP))
                    {
                        return new IntPtr(1);
                    }
                }
            }
            catch (Exception Ex)
            {
                CrashHandler.CrashHandler.Instance?.HandleCrash(CrashHandlingArgument.RelaunchNewUI, Ex);
            }
            return NativeMethods.CallNextHookEx(HookHandle, nCode, wParam, lParam);
        }
    }
}
