/*
 * Keeps a window inside its owner's bounds through an attached bool property: setting it to true
 * on a Window subscribes a LocationChanged handler, and setting it to false unsubscribes it. On
 * each move the handler reads the current position of both windows, builds their right and bottom
 * edges from ActualWidth and ActualHeight, and then moves the child back inside the owner's
 * rectangle.
 */
using System;
using System.Reflection;
using System.Windows;


namespace ViewerUI.Dialogs.DialogConstraints
{
    /// <summary>
    /// Constrain the specified Window to be always within its owner Window boundaries
    /// </summary>
    static public class WindowLocationConstraint
    {
        /// <summary>
        /// Defaults to false, so no window is constrained until the property is set. Every change
        /// goes to OnConstrainLocationChanged.
        /// </summary>
        public static readonly DependencyProperty ConstrainLocationProperty =
            DependencyProperty.RegisterAttached("ConstrainLocation",
            typeof(bool),
            typeof(WindowLocationConstraint),
            new PropertyMetadata(false, OnConstrainLocationChanged));

        public static bool GetConstrainLocation(DependencyObject obj)
        {
            return (bool)obj.GetValue(ConstrainLocationProperty);
        }

        public static void SetConstrainLocation(DependencyObject obj, bool value)
        {
            obj.SetValue(ConstrainLocationProperty, value);
        }

        private static void OnConstrainLocationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Window win = d as Window;
            if (win != null)
            {
                if ((bool)e.NewValue) //if true, register to LocationChanged
                    win.LocationChanged += OnLocationChanged;
                else //if false, unregister LocationChanged
                    win.LocationChanged -= OnLocationChanged;
            }
        }

        private static void OnLocationChanged(object sender, EventArgs e)
        {
            Window win = sender as Window;
            if (win != null)
            {
                Window owner = win.Owner;

                // The position comes from Window's non-public _actualLeft and _actualTop fields,
                // read by reflection.
                FieldInfo _actualLeftField = typeof(Window).GetField("_actualLeft", BindingFlags.NonPublic | BindingFlags.Instance);
                FieldInfo _actualTopField = typeof(Window).GetField("_actualTop", BindingFlags.NonPublic | BindingFlags.Instance);

                Double OwnerLeft = (Double)_actualLeftField.GetValue(owner);
                Double OwnerTop = (Double)_actualTopField.GetValue(owner);
                Double OwnerRight = OwnerLeft + owner.ActualWidth;
                Double OwnerBottom = OwnerTop + owner.ActualHeight;

                FieldInfo _actualLeftField2 = typeof(Window).GetField("_actualLeft", BindingFlags.NonPublic | BindingFlags.Instance);
                FieldInfo _actualTopField2 = typeof(Window).GetField("_actualTop", BindingFlags.NonPublic | BindingFlags.Instance);

                Double WinLeft = (Double)_actualLeftField2.GetValue(win);
                Double WinTop = (Double)_actualTopField2.GetValue(win);
                Double WinRight = WinLeft + win.ActualWidth;
                Double WinBottom = WinTop + win.ActualHeight;

                // Example: the owner spans 100 to 500 horizontally. A 200-wide window moved to 80
                // gets Left set to 100. Moved to 400, its right edge is 600, so the right-edge
                // check later sets Left to 500 - 200 = 300.
                if (WinLeft > OwnerLeft)
                    win.Left = WinLeft;
                else
                    win.Left = OwnerLeft;

                if (WinTop > OwnerTop)
                    win.Top = WinTop;
                else
                    win.Top = OwnerTop;

                // These checks run after the left/top clamp and use the edges computed from the
                // original position. If the window is wider or taller than its owner, they
                // override the earlier clamp and align it to the owner's right or bottom edge.
                if (WinRight > OwnerRight)
                    win.Left = OwnerRight - win.ActualWidth;

                if (WinBottom > OwnerBottom)
                    win.Top = OwnerBottom - win.ActualHeight;
            }
        }
    }
}
