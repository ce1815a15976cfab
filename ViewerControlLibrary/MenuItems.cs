using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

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
    /// An entry that only shows its header.
    /// </summary>
    public class HeaderOnlyMenuItem : MenuItem
    {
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
    /// An entry that shows its children beneath its header while ShowExpansion is set; a click on
    /// the header shows or hides them. While AutoHideSiblingExpansion is set, showing this
    /// expansion hides the expansions of its siblings.
    /// </summary>
    public class SubMenuItemWithExpansion : MenuItem
    {
        public static readonly DependencyProperty ShowExpansionProperty = DependencyProperty.Register(nameof(ShowExpansion), typeof(bool), typeof(SubMenuItemWithExpansion), new PropertyMetadata(false, OnShowExpansionChanged));

        private static readonly ControlTemplate ExpansionTemplate = CreateExpansionTemplate();

        public bool AutoHideSiblingExpansion { get; set; } = true;

        public bool ShowExpansion
        {
            get { return (bool)GetValue(ShowExpansionProperty); }
            set { SetValue(ShowExpansionProperty, value); }
        }

        public SubMenuItemWithExpansion()
        {
            Template = ExpansionTemplate;
        }

        /// <summary>
        /// The header on top and, beneath it, the children in a scroll viewer, so a group whose
        /// height is capped scrolls.
        /// </summary>
        private static ControlTemplate CreateExpansionTemplate()
        {
            var Header = new FrameworkElementFactory(typeof(ContentPresenter));
            Header.SetValue(DockPanel.DockProperty, Dock.Top);
            Header.SetValue(MarginProperty, new Thickness(8, 6, 8, 6));
            Header.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(HeaderProperty));
            var Expansion = new FrameworkElementFactory(typeof(ScrollViewer));
            Expansion.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Auto);
            Expansion.SetBinding(VisibilityProperty, new Binding(nameof(ShowExpansion)) { RelativeSource = RelativeSource.TemplatedParent, Converter = new BooleanToVisibilityConverter() });
            Expansion.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            var Group = new FrameworkElementFactory(typeof(DockPanel));
            Group.SetValue(Panel.BackgroundProperty, Brushes.Transparent);
            Group.AppendChild(Header);
            Group.AppendChild(Expansion);
            return new ControlTemplate(typeof(SubMenuItemWithExpansion)) { VisualTree = Group };
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (ContainerFromElement(this, e.OriginalSource as DependencyObject) == null)
            {
                ShowExpansion = !ShowExpansion;
                e.Handled = true;
                return;
            }
            base.OnMouseLeftButtonDown(e);
        }

        private static void OnShowExpansionChanged(DependencyObject Item, DependencyPropertyChangedEventArgs e)
        {
            var Shown = (SubMenuItemWithExpansion)Item;
            if ((bool)e.NewValue && Shown.AutoHideSiblingExpansion && ItemsControlFromItemContainer(Shown) is ItemsControl Parent)
            {
                foreach (var Sibling in Parent.Items)
                {
                    if (Sibling is SubMenuItemWithExpansion Expansion && Expansion != Shown)
                    {
                        Expansion.ShowExpansion = false;
                    }
                }
            }
        }
    }
}
