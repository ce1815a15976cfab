using System.Windows;
using System.Windows.Controls;

namespace ViewerControlLibrary
{
    /// <summary>
    /// The button of a dialog's main action.
    /// </summary>
    public class DialogButton : Button
    {
    }

    /// <summary>
    /// A button that shows an image only; without one it shows an ellipsis glyph.
    /// </summary>
    public class IconOnlyButton : Button
    {
        public IconOnlyButton()
        {
            Content = "\u2026";
        }
    }

    /// <summary>
    /// The cross that closes a notification or a dialog.
    /// </summary>
    public class CloseNotificationButton : Button
    {
        public CloseNotificationButton()
        {
            Content = "\u2715";
        }
    }

    /// <summary>
    /// Ends the session; its caption is the EndSession string.
    /// </summary>
    public class EndSessionButton : Button
    {
        public EndSessionButton()
        {
            SetResourceReference(ContentProperty, "EndSession");
        }
    }

    /// <summary>
    /// Opens the feedback dialog; its caption is the LeaveFeedback string.
    /// </summary>
    public class LeaveFeedbackButton : Button
    {
        public LeaveFeedbackButton()
        {
            SetResourceReference(ContentProperty, "LeaveFeedback");
        }
    }

    /// <summary>
    /// Brings back the toolbar hidden in full screen.
    /// </summary>
    public class ShowToolbarPopupButton : Button
    {
        public ShowToolbarPopupButton()
        {
            Content = "\u25BC";
        }
    }

    /// <summary>
    /// One rating of the feedback dialog; the chosen rating shows in bold.
    /// </summary>
    public class FeedbackRatingButton : Button
    {
        private bool _IsActive;

        public bool IsActive
        {
            get { return _IsActive; }
            set
            {
                _IsActive = value;
                FontWeight = value ? FontWeights.Bold : FontWeights.Normal;
            }
        }

        protected FeedbackRatingButton(string Rating)
        {
            Content = Rating;
        }
    }

    public class FeedbackTerribleRatingButton : FeedbackRatingButton
    {
        public FeedbackTerribleRatingButton() : base("Terrible") { }
    }

    public class FeedbackPoorRatingButton : FeedbackRatingButton
    {
        public FeedbackPoorRatingButton() : base("Poor") { }
    }

    public class FeedbackOkayRatingButton : FeedbackRatingButton
    {
        public FeedbackOkayRatingButton() : base("Okay") { }
    }

    public class FeedbackGoodRatingButton : FeedbackRatingButton
    {
        public FeedbackGoodRatingButton() : base("Good") { }
    }

    public class FeedbackGreatRatingButton : FeedbackRatingButton
    {
        public FeedbackGreatRatingButton() : base("Great") { }
    }
}
