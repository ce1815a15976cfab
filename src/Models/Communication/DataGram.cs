/*
 * Carries one text message across a process boundary in the Win32 COPYDATASTRUCT layout. To send,
 * the public constructor stores the text, and ToStruct copies it as ANSI into unmanaged memory and
 * returns a pointer to a filled struct. Dispose later frees that text buffer. To receive,
 * FromPointer reads a struct at a given pointer, copies its cbData bytes and decodes them as
 * UTF-16 into Message. Every member sends its errors to the crash handler with a relaunch request
 * instead of letting them propagate.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

using ViewerUI.Native;
using ViewerUI.Services.CrashHandler;

namespace ViewerUI.Models.Communication
{
    public sealed class DataGram : IDisposable
    {
        private readonly string message;
        /// <summary>
        /// Mutable struct field, not readonly, so ToStruct and Dispose can update its members in
        /// place; lpData belongs to this object only after ToStruct sets it.
        /// </summary>
        private NativeMethods.COPYDATASTRUCT dataStruct;

        public string Message
        {
            get { return this.message; }
        }

        public DataGram(string message)
        {
            try
            {
                this.message = message;
                dataStruct = new NativeMethods.COPYDATASTRUCT();
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(
                CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        private DataGram(IntPtr lpParam)
        {
            try
            {
                dataStruct = (NativeMethods.COPYDATASTRUCT)Marshal.PtrToStructure(lpParam, typeof(NativeMethods.COPYDATASTRUCT));
                // cbData is a byte count; for example 10 bytes decode below to 5 UTF-16
                // characters.
                var buff = new byte[dataStruct.cbData];
                Marshal.Copy(dataStruct.lpData, buff, 0, dataStruct.cbData);
                // The text is copied; the sender's memory is not kept, so Dispose never frees it.
                dataStruct.lpData = IntPtr.Zero;
                var msg = Encoding.Unicode.GetString(buff);
                if (!string.IsNullOrEmpty(msg))
                {
                    message = msg;
                }
                else
                {
                    message = string.Empty;
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(
                CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }

        internal IntPtr ToStruct()
        {
            try
            {
                // Characters plus one terminator byte, so a message of "abc" gives cbData 4.
                dataStruct.cbData = message.Length + 1;
                dataStruct.dwData = IntPtr.Zero;
                dataStruct.lpData = Marshal.StringToCoTaskMemAnsi(message);
                // This outer buffer is not tracked by the object, so Dispose does not release it;
                // whoever receives the returned pointer owns it.
                IntPtr copyDataBuff = Marshal.AllocCoTaskMem(Marshal.SizeOf(dataStruct));
                Marshal.StructureToPtr(dataStruct, copyDataBuff, true);
                return copyDataBuff;
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(
                CrashHandlingArgument.RelaunchNewUI, ex);
            }
            return IntPtr.Zero;
        }

        internal static DataGram FromPointer(IntPtr lpParam)
        {
            try
            {
                return new DataGram(lpParam);
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(
                CrashHandlingArgument.RelaunchNewUI, ex);
            }
            return null;
        }

        public void Dispose()
        {
            try
            {
                // Zeroing lpData makes a second Dispose, or Dispose on a received DataGram, do
                // nothing.
                if (dataStruct.lpData != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(dataStruct.lpData);
                    dataStruct.lpData = IntPtr.Zero;
                    dataStruct.dwData = IntPtr.Zero;
                    dataStruct.cbData = 0;
                }
            }
            catch (Exception ex)
            {
                CrashHandler.Instance.HandleCrash(
                CrashHandlingArgument.RelaunchNewUI, ex);
            }
        }
    }
}
