/*
 * Declares copying text or a System.Drawing.Bitmap to the clipboard, with each call returning a
 * bool.
 */
namespace ViewerUI.Services.ClipBoard
{
    public interface IClipboardService
    {
        bool CopyTextToClipboard(string Text);

        bool CopyImageToClipboard(System.Drawing.Bitmap Image);
    }
}
