/*
 * Puts text or a System.Drawing bitmap on the clipboard through the WPF Clipboard class. Each
 * method returns true on success, or false after logging any exception, including one from a null
 * argument or from a call on a non-STA thread, which the WPF clipboard rejects.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace ViewerUI.Services.ClipBoard
{
	public class ClipboardService : IClipboardService
    {
        public bool CopyTextToClipboard(string Text)
        {
            try
            {
                System.Windows.Clipboard.SetDataObject(Text);
                return true;
            }
            catch (Exception ex)
            {
                Logging.Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
                return false;
            }
        }

        public bool CopyImageToClipboard(System.Drawing.Bitmap Image)
        {
            try
            {
                // Create a MemoryStream to save the Bitmap in memory
                BitmapSource bitmapSource = null;
                // The GDI+ bitmap is encoded as BMP into memory and decoded by WPF to get a
                // BitmapSource. OnLoad makes the decoder read the whole stream at once, which lets
                // the stream be disposed at the end of this block before the image is used.
                using (var memoryStream = new MemoryStream())
                {
                    Image.Save(memoryStream, ImageFormat.Bmp);
                    // Save leaves the position at the end of the stream, so without rewinding the
                    // decoder would find no data.
                    memoryStream.Position = 0;

                    // Create a BitmapSource from the MemoryStream
                    bitmapSource = BitmapFrame.Create(memoryStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                }

                // Copy BitmapSource to the clipboard
                System.Windows.Clipboard.SetImage(bitmapSource);
                return true;
            }
            catch (Exception ex)
            {
                Logging.Logger.Fatal("Fatal Error: " + ex.StackTrace + "\nErrorMessage: " + ex.Message);
                return false;
            }
        }

    }
}
