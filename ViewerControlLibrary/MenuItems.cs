using System.Windows;
using System.Windows.Controls;

namespace ViewerControlLibrary
{
    /// <summary>
    /// A top-level toolbar menu.
    /// </summary>
    public class MainMenuItem : MenuItem
    {
    }

    /// <summary>
    /// An entry inside a toolbar menu.
    /// </summary>
    public class SubMenuItem : MenuItem
    {
    }

    /// <summary>
    /// An entry whose state is shown by a check mark.
    /// </summary>
    public class CheckedMenuItem : MenuItem
    {
    }

    /// <summary>
    /// An entry that only shows its header and cannot be clicked.
    /// </summary>
    public class HeaderOnlyMenuItem : MenuItem
    {
        public HeaderOnlyMenuItem()
        {
            IsHitTestVisible = false;
        }
    }

    /// <summary>
    /// An entry that only takes up space, or holds a header of its own.
    /// </summary>
    public class BlankSubMenuItem : MenuItem
    {
        public BlankSubMenuItem()
        {
            Focusable = false;
        }
    }

    /// <summary>
    /// An entry that hosts a search box as its header; clicking it does not close the menu.
    /// </summary>
    public class SearchBoxMenuItem : MenuItem
    {
        public SearchBoxMenuItem()
        {
            StaysOpenOnClick = true;
        }
    }

    /// <summary>
    /// An entry that expands to show its children. While AutoHideSiblingExpansion is set, showing
    /// this expansion hides the expansions of its siblings.
    /// </summary>
    public class SubMenuItemWithExpansion : MenuItem
    {
        public bool AutoHideSiblingExpansion { get; set; } = true;

        public bool ShowExpansion
        {
            get { return IsSubmenuOpen; }
            set { IsSubmenuOpen = value; }
        }

        protected override void OnSubmenuOpened(RoutedEventArgs e)
        {
            base.OnSubmenuOpened(e);
            if (AutoHideSiblingExpansion && ItemsControl.ItemsControlFromItemContainer(this) is ItemsControl Parent)
            {
                foreach (var Sibling in Parent.Items)
                {
                    if (Sibling is SubMenuItemWithExpansion Expansion && Expansion != this)
                    {
                        Expansion.ShowExpansion = false;
                    }
                }
            }
        }
    }
}
