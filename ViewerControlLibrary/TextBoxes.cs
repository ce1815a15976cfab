using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ViewerControlLibrary
{
    /// <summary>
    /// A text box that keeps what was typed in ActualText and, while HideText is set, shows a mask
    /// in its place. An invalid value is shown by a red border.
    /// </summary>
    public class CustomTextBox : TextBox
    {
        private const char MaskCharacter = '\u25CF';

        private bool _HideText;
        private bool _IsInvalidValue;
        private bool IsShowingText;

        public event Action MyTextUpdated;
        public event Action TextBoxFocused;

        public string ActualText { get; private set; } = string.Empty;

        public bool HideText
        {
            get { return _HideText; }
            set
            {
                _HideText = value;
                ShowText();
            }
        }

        public bool IsInvalidValue
        {
            get { return _IsInvalidValue; }
            set
            {
                _IsInvalidValue = value;
                if (value)
                    BorderBrush = Brushes.Red;
                else
                    ClearValue(BorderBrushProperty);
            }
        }

        public void SetFocus()
        {
            Focus();
            Keyboard.Focus(this);
        }

        public void ClearText()
        {
            SetText(string.Empty);
        }

        public void SetText(string Text)
        {
            ActualText = Text ?? string.Empty;
            ShowText();
            MyTextUpdated?.Invoke();
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (IsShowingText)
                return;

            if (HideText)
            {
                // The shown text is a mask, so each edit is applied to the kept text at its place.
                foreach (TextChange Change in e.Changes)
                {
                    ActualText = ActualText.Remove(Change.Offset, Math.Min(Change.RemovedLength, ActualText.Length - Change.Offset))
                        .Insert(Change.Offset, Text.Substring(Change.Offset, Change.AddedLength));
                }
                ShowText();
            }
            else
            {
                ActualText = Text;
            }
            MyTextUpdated?.Invoke();
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            TextBoxFocused?.Invoke();
        }

        private void ShowText()
        {
            string Shown = HideText ? new string(MaskCharacter, ActualText.Length) : ActualText;
            if (Text == Shown)
                return;

            int Caret = CaretIndex;
            IsShowingText = true;
            Text = Shown;
            IsShowingText = false;
            CaretIndex = Math.Min(Caret, Shown.Length);
        }
    }

    /// <summary>
    /// The search field of the Tools menu; every change of its text raises SearchTextUpdated.
    /// </summary>
    public class SearchBox : TextBox
    {
        public event Action SearchTextUpdated;

        public string MyText
        {
            get { return Text; }
            set { Text = value; }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            SearchTextUpdated?.Invoke();
        }
    }

    public class CustomCheckBox : CheckBox
    {
    }
}
