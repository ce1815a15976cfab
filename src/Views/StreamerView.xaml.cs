/*
 * Backs the streaming view: once it has loaded, it takes its StreamerViewModel from DataContext
 * and rebuilds the monitor and resolution menus whenever the view model's monitor details raise
 * events. In full-screen mode the toolbar is collapsed behind a show button. Clicking that button
 * starts a 20-second DispatcherTimer, mouse movement over the toolbar restarts it, and its tick
 * collapses the toolbar again. When the view model reports a rendering engine crash, the
 * ContentControl that hosts the engine window is swapped for a newly bound one. Typing in the
 * tools search box hides feature items and groups that do not match, and shows an empty-result row
 * when nothing matches. Most handlers pass exceptions to the crash handler with a UI relaunch; the
 * unsubscribe handler and the toolbar mouse-move handler only log them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ViewerControlLibrary;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels;
using MenuItem = System.Windows.Controls.MenuItem;
using UserControl = System.Windows.Controls.UserControl;

namespace ViewerUI.Views
{
    /// <summary>
    /// Interaction logic for StreamerView.xaml
    /// </summary>
    public partial class StreamerView : UserControl
    {
        #region Properties

        #region Private Properties

        /// <summary>
        /// Null until Loaded sets it from DataContext. The handlers read it without a null check,
        /// so they rely on Loaded having found a StreamerViewModel.
        /// </summary>
        private StreamerViewModel StreamerViewModel { get; set; }
        /// <summary>
        /// Null until the first ShowToolbar click, which is why the exit handler stops it with a
        /// null-conditional call. Each click replaces it with a new timer.
        /// </summary>
        private DispatcherTimer HideToolbarOnFullScreenTimer { get; set; }

        #endregion

        #endregion

        #region Methods
        /// <summary>
        /// Runs on Loaded rather than in the constructor because it reads DataContext. If the
        /// context is not a StreamerViewModel, nothing is subscribed and no menu is built.
        /// </summary>
        private void OnStreamerViewLoaded(object sender, EventArgs e)
        {
            try
            {
                StreamerViewModel = this.DataContext as StreamerViewModel;
                if (StreamerViewModel != null)
                {
                    // Lets the license manager update the UI before the monitor menus are built
                    // below.
                    StreamerViewModel.MainViewModel.LicenseManager.UpdateUIBasedOnLicense();
                    // The UnsubscribeAllEvents signal is the only place that detaches the six
                    // handlers added here. Any subscription added here needs a matching removal in
                    // that handler.
                    StreamerViewModel.RenderingEngineMsgsProcessor.UnsubscribeAllEvents += RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                    StreamerViewModel.RenderingEngineCrashed += StreamerViewModel_RenderingEngineCrashed;
                    StreamerViewModel.UnloadRenderingEngineFromStreamerViewPage += StreamerViewModel_UnloadRenderingEngineFromStreamerViewPage;
                    StreamerViewModel.MonitorDetails.MonitorListUpdated += MonitorDetails_MonitorListUpdated;
                    StreamerViewModel.MonitorDetails.SwitchedMonitor += MonitorDetails_SwitchedMonitor;
                    StreamerViewModel.MonitorDetails.MonitorDetailsUpdated += MonitorDetails_MonitorDetailsUpdated;
                    // Both handlers are called once directly, so the menus show the monitor
                    // details already present at load and not only later changes. The first builds
                    // the resolution submenu for the current monitor; the second builds the
                    // monitor submenu and checks the current resolution.
                    MonitorDetails_MonitorListUpdated();
                    MonitorDetails_MonitorDetailsUpdated();
                }
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
        }

        /// <summary>
        /// Detaches itself along with the other handlers, so a later signal reaches none of them.
        /// Failures are only logged, not passed to the crash handler.
        /// </summary>
        private void RenderingEngineMsgsProcessor_UnsubscribeAllEvents()
        {
            try
            {
                StreamerViewModel.RenderingEngineMsgsProcessor.UnsubscribeAllEvents -= RenderingEngineMsgsProcessor_UnsubscribeAllEvents;
                StreamerViewModel.RenderingEngineCrashed -= StreamerViewModel_RenderingEngineCrashed;
                StreamerViewModel.UnloadRenderingEngineFromStreamerViewPage -= StreamerViewModel_UnloadRenderingEngineFromStreamerViewPage;
                StreamerViewModel.MonitorDetails.MonitorListUpdated -= MonitorDetails_MonitorListUpdated;
                StreamerViewModel.MonitorDetails.SwitchedMonitor -= MonitorDetails_SwitchedMonitor;
                StreamerViewModel.MonitorDetails.MonitorDetailsUpdated -= MonitorDetails_MonitorDetailsUpdated;
            }
            catch (Exception exception)
            {
                Logger.Fatal("Fatal Error: " + exception.StackTrace + "\nErrorMessage: " + exception.Message);
            }
        }

        /// <summary>
        /// Only attaches handlers to named XAML elements, which exist once InitializeComponent has
        /// run; view-model subscriptions wait for Loaded.
        /// </summary>
        public StreamerView()
        {
            try
            {
                Logger.Info("Initializing StreamerViewModel");
                InitializeComponent();
                #region General Events
                this.Loaded += OnStreamerViewLoaded;
                Toolbar.MouseMove += Toolbar_MouseMove;
                FullScreenMenuItem.Click += FullScreenMenuItem_Click;
                ExitFullScreenMenuItem.Click += ExitFullScreenMenuItem_Click;
                ToolsSearchBox.SearchTextUpdated += SearchBox_FieldUpdated;
                ToolsSearchBox.GotKeyboardFocus += ToolsSearchBox_GotFocus;
                ToolsSearchBox.LostKeyboardFocus += ToolsSearchBox_LostKeyboardFocus;
                #endregion
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }

        }

        #region Full Screen Methods

        /// <summary>
        /// Shows the normal toolbar again and stops any pending auto-hide, so the timer cannot
        /// collapse the toolbar after full screen has ended.
        /// </summary>
        private void ExitFullScreenMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Toolbar.Visibility = Visibility.Visible;
                ShowToolbar.Visibility = Visibility.Collapsed;
                HideToolbarOnFullScreenTimer?.Stop();
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
        }

        /// <summary>
        /// Collapses the toolbar and leaves only the ShowToolbar button. No timer starts until that
        /// button is clicked.
        /// </summary>
        private void FullScreenMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Toolbar.Visibility = Visibility.Collapsed;
                ShowToolbar.Visibility = Visibility.Visible;
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
        }

        /// <summary>
        /// Creates a new timer with a 20-second interval, attaches the tick handler and starts it.
        /// The field is replaced on every call, and the tick handler stops whichever timer the
        /// field holds at that moment.
        /// </summary>
        private void InitiateDestroyWindowTimer()
        {
            try
            {
                HideToolbarOnFullScreenTimer = new DispatcherTimer();
                HideToolbarOnFullScreenTimer.Interval = TimeSpan.FromSeconds(20d);
                HideToolbarOnFullScreenTimer.Tick += HideToolbarOnFullScreenTimer_Tick;
                HideToolbarOnFullScreenTimer.Start();
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
        }

        /// <summary>
        /// Fires 20 seconds after the toolbar was shown or last had mouse movement. It collapses
        /// the toolbar and stops the timer so it fires only once, then runs the view model's
        /// ShowToolbar command with this view as its parameter.
        /// </summary>
        private void HideToolbarOnFullScreenTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                Toolbar.Visibility = Visibility.Collapsed;
                ShowToolbar.Visibility = Visibility.Visible;
                HideToolbarOnFullScreenTimer.Stop();
                StreamerViewModel.MenuItemsCommandsHelper.ShowToolbar.Execute(this);
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
        }

        /// <summary>
        /// Shows the toolbar from the full-screen button and starts the auto-hide countdown.
        /// </summary>
        private void ShowToolbar_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ShowToolbar.Visibility = Visibility.Collapsed;
                Toolbar.Visibility = Visibility.Visible;
                InitiateDestroyWindowTimer();
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
        }

        /// <summary>
        /// Stopping and then starting a DispatcherTimer restarts its interval from zero, so each
        /// call pushes the hide back a full 20 seconds. Task.Delay(0) is already complete, so the
        /// await returns at once. The method returns true in every case, including after a caught
        /// exception.
        /// </summary>
        private async Task<bool> ResetTimer()
        {
            try
            {
                HideToolbarOnFullScreenTimer.Stop();
                HideToolbarOnFullScreenTimer.Start();
                await Task.Delay(0);
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
            return true;
        }

        /// <summary>
        /// Being async void, it has to catch its own exceptions. It restarts the countdown only
        /// while the view model reports full-screen mode, and it logs failures instead of
        /// relaunching.
        /// </summary>
        private async void Toolbar_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (StreamerViewModel.ViewerUIStates.FullScreenModeActive)
                {
                    await ResetTimer();
                }
            }
            catch (Exception exception)
            {
                Logger.Fatal("Fatal Error: " + exception.StackTrace + "\nErrorMessage: " + exception.Message);
            }
        }

        #endregion

        #region Rendering Engine

        /// <summary>
        /// The old host is removed from the grid before a new one bound to HostedWindow is added,
        /// so column 1 never holds two hosts at once.
        /// </summary>
        private void StreamerViewModel_RenderingEngineCrashed()
        {
            try
            {
                RemoveOldHostedWindow();
                AddNewHostedWindow();
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
        }

        /// <summary>
        /// Detaches itself first, so it reacts to one unload signal per subscription. It removes
        /// the host but adds no replacement.
        /// </summary>
        private void StreamerViewModel_UnloadRenderingEngineFromStreamerViewPage()
        {
            try
            {
                StreamerViewModel.UnloadRenderingEngineFromStreamerViewPage -= StreamerViewModel_UnloadRenderingEngineFromStreamerViewPage;
                RemoveOldHostedWindow();
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
        }

        /// <summary>
        /// Builds the host in code with its content bound to HostedWindow and its place in grid
        /// column 1.
        /// </summary>
        private void AddNewHostedWindow()
        {
            try
            {
                Logger.Info("Adding new hosted window");
                var newRenderingEngine = new ContentControl();
                newRenderingEngine.Name = "RenderingEngine";
                // The binding names no source, so it resolves against the DataContext the control
                // inherits once it joins the grid.
                newRenderingEngine.SetBinding(ContentControl.ContentProperty, new Binding("HostedWindow"));
                Grid.SetColumn(newRenderingEngine, 1);
                StreamerViewerUserControlGrid.Children.Add(newRenderingEngine);
                // The field follows the host shown now, so the next removal takes this one.
                RenderingEngine = newRenderingEngine;
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
        }

        /// <summary>
        /// Removes the host that the RenderingEngine field points to; a null field leaves the grid
        /// unchanged.
        /// </summary>
        private void RemoveOldHostedWindow()
        {
            try
            {
                Logger.Info("Removing old hosted window");
                var oldRenderingEngine = RenderingEngine;
                if (oldRenderingEngine != null)
                    StreamerViewerUserControlGrid.Children.Remove(oldRenderingEngine);
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
        }
        #endregion

        #region ChooseScreenResolution Methods
        /// <summary>
        /// The submenu stays hidden while it is cleared and refilled, and is shown afterwards. The
        /// monitor's current resolution is then checked if it is known.
        /// </summary>
        private void PopulateScreenResolutionMenu(List<string> ScreenResolutionList, int CurrentMonitor)
        {
            try
            {
                ScreenResolutionMenuItem.Visibility = Visibility.Collapsed;
                ScreenResolutionMenuItem.Items.Clear();
                var SelectionDrawingImage = FindResource("SelectionDrawingImage") as DrawingImage;
                foreach (var resolution in ScreenResolutionList)
                {
                    // The name encodes the monitor and the resolution so the click handler can
                    // parse them back: monitor 2 with "1920 x 1080" gives "_2_1920x1080". The
                    // leading underscore keeps the name from starting with a digit, which a WPF
                    // element name may not do.
                    var MenuItem = new CheckedMenuItem()
                    {
                        Header = resolution,
                        Name = string.Format("_{0}_{1}", CurrentMonitor, resolution.Replace(" x ", "x")),
                        Icon = SelectionDrawingImage
                    };
                    MenuItem.Click += ScreenResolutionMenu_Click;
                    ScreenResolutionMenuItem.Items.Add(MenuItem);
                }
                ScreenResolutionMenuItem.Visibility = Visibility.Visible;
                var CurrentScreenResolution = StreamerViewModel.MonitorDetails.CurrentScreenResolution;
                // If the current monitor has no entry, the items are built but none is checked.
                if (CurrentScreenResolution.ContainsKey(CurrentMonitor))
                {
                    string MenuName = string.Format("_{0}_{1}", CurrentMonitor, CurrentScreenResolution[CurrentMonitor].Replace(" x ", "x"));
                    ChooseScreenResolutionMenu(MenuName, CurrentScreenResolution[CurrentMonitor]);
                }
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
        }

        /// <summary>
        /// Builds the resolution request from the clicked item's name, not from its header.
        /// </summary>
        private void ScreenResolutionMenu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var ScreenResolutionMenu = sender as CheckedMenuItem;
                var CurrentMonitor = StreamerViewModel.MonitorDetails.CurrentMonitor;
                if (ScreenResolutionMenu != null)
                {
                    // For "_2_1920x1080", splitting on '_' gives "", "2" and "1920x1080", so the
                    // monitor is "2" and the width is "1920". Splitting the whole name on 'x'
                    // gives "_2_1920" and "1080", so the height is "1080". The height step relies
                    // on the name holding a single 'x'.
                    var MenuMonitor = ScreenResolutionMenu.Name.Split('_')[1];
                    var Width = ScreenResolutionMenu.Name.Split('_')[2].Split('x')[0];
                    var Height = ScreenResolutionMenu.Name.Split('x')[1];
                    // A mismatch is only logged. The request still goes out, using the current
                    // monitor rather than the one in the name.
                    if (int.Parse(MenuMonitor) != CurrentMonitor)
                    {
                        Logger.Error("Populated Menu is not of Current Monitor.");
                    }
                    // Without pop-out the monitor field is always 0, giving
                    // {"height":1080,"width":1920,"monitor": 0 }; with pop-out it carries the
                    // current monitor, for example "monitor":2. The values are inserted unquoted,
                    // so the parsed text must be numeric for the result to be valid JSON.
                    var MonitorDetails = "{\"height\":" + Height + ",\"width\":" + Width + ",\"monitor\": 0 }";
                    if (StreamerViewModel.MonitorDetails.IsMonitorPopoutEnabled)
                    {
                        MonitorDetails = string.Format("{{\"height\":{0},\"width\":{1},\"monitor\":{2}}}",
                                                        Height, Width, CurrentMonitor);
                    }
                    StreamerViewModel.MenuItemsCommandsHelper.RequestResolution.Execute(MonitorDetails);
                }
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
        }

        /// <summary>
        /// Uses the resolution list stored for the current monitor. If that monitor has no list,
        /// the error is logged and the old submenu stays as it is.
        /// </summary>
        private void MonitorDetails_MonitorListUpdated()
        {
            try
            {
                var ResolutionList = StreamerViewModel.MonitorDetails.ResolutionList;
                var CurrentMonitor = StreamerViewModel.MonitorDetails.CurrentMonitor;
                if (ResolutionList.ContainsKey(CurrentMonitor))
                {
                    PopulateScreenResolutionMenu(ResolutionList[CurrentMonitor], CurrentMonitor);
                }
                else
                {
                    Logger.Error("Current Monitor is not in ResolutionList");
                }
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
        }
        /// <summary>
        /// Checks the item whose name equals MenuName and unchecks all others. The tooltip changes
        /// only on a match; otherwise it keeps its previous text. The loop casts every item to
        /// CheckedMenuItem, which is the type PopulateScreenResolutionMenu adds.
        /// </summary>
        private void ChooseScreenResolutionMenu(string MenuName, string Tooltip)
        {
            try
            {
                foreach (CheckedMenuItem Menu in ScreenResolutionMenuItem.Items)
                {
                    Menu.IsChecked = Menu.Name == MenuName;
                    if (Menu.IsChecked)
                    {
                        ScreenResolutionMenuItem.ToolTip = Tooltip;
                    }
                }
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
        }

        /// <summary>
        /// A name such as "Monitor2" is stripped to "2" and compared with the current monitor.
        /// Items whose name does not parse to a number keep their checked state.
        /// </summary>
        private void ChooseMonitorMenu(int CurrentMonitor)
        {
            try
            {
                foreach (CheckedMenuItem Menu in ChooseMonitorMenuItem.Items)
                {
                    int Monitor;
                    if (int.TryParse(Menu.Name.Replace("Monitor", ""), out Monitor))
                    {
                        Menu.IsChecked = Monitor == CurrentMonitor;
                    }
                }
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
        }
        #endregion

        #region SearchMenu Related
        private void NeedMoreFeatureInToolsMenu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With UseShellExecute the shell opens the address in the default browser.
                Process.Start(new ProcessStartInfo("https://www.viewer-vendor.example/product-roadmap-add-details.html?id=50") { UseShellExecute = true });
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
        }

        /// <summary>
        /// Clears the submenu first, so it stays empty when choose-monitor is disabled. Otherwise
        /// it builds one item per entry of the current-resolution map, in the map's order.
        /// </summary>
        private void PopulateMonitorMenu(int CurrentMonitor)
        {
            try
            {
                ChooseMonitorMenuItem.Items.Clear();
                if (!StreamerViewModel.MonitorDetails.IsChooseMonitorEnabled)
                    return;
                var CurrentScreenResolution = StreamerViewModel.MonitorDetails.CurrentScreenResolution;
                var SelectionDrawingImage = FindResource("SelectionDrawingImage") as DrawingImage;
                foreach (var Monitor in CurrentScreenResolution)
                {
                    // Key 2 with value "1920 x 1080" gives the header "Monitor 2  (1920 x 1080)"
                    // and the name "Monitor2", the form that ChooseMonitorMenu and
                    // ChooseMonitor_Click parse back.
                    var MenuItem = new CheckedMenuItem()
                    {
                        Header = string.Format("Monitor {0}  ({1})", Monitor.Key, Monitor.Value),
                        Name = string.Format("Monitor{0}", Monitor.Key),
                        Icon = SelectionDrawingImage
                    };
                    MenuItem.Click += ChooseMonitor_Click;
                    ChooseMonitorMenuItem.Items.Add(MenuItem);
                }
                ChooseMonitorMenu(CurrentMonitor);
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
        }

        /// <summary>
        /// Passes the monitor number parsed from the item name to the view model's ChooseMonitor
        /// command. This handler changes no checks itself.
        /// </summary>
        private void ChooseMonitor_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var ChooseMonitorMenu = sender as CheckedMenuItem;
                if (ChooseMonitorMenu != null)
                {
                    int Monitor;
                    if (int.TryParse(ChooseMonitorMenu.Name.Replace("Monitor", ""), out Monitor))
                    {
                        StreamerViewModel.MenuItemsCommandsHelper.ChooseMonitor.Execute(Monitor);
                    }
                    else
                    {
                        Logger.Error("Not able to parse number from " + ChooseMonitorMenu.Header);
                    }
                }
                else
                {
                    Logger.Error("Monitor Selected is null");
                }
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
        }
        /// <summary>
        /// Undoes a search: hides the empty-result row, collapses every group and restores the
        /// sizes a search may have set to 0, using 320 as each group's MaxHeight and 40 as each
        /// feature item's height.
        /// </summary>
        private void ResetToolsMenuItems()
        {
            try
            {
                EmptySearch.Visibility = Visibility.Collapsed;
                PaddingSpace.Visibility = Visibility.Visible;
                foreach (var ToolsSubMenu in ToolsMenuItem.Items)
                {
                    var SubMenuWithExpansion = ToolsSubMenu as SubMenuItemWithExpansion;
                    if (SubMenuWithExpansion != null)
                    {
                        SubMenuWithExpansion.ShowExpansion = false;
                        SubMenuWithExpansion.MaxHeight = 320;
                        foreach (var SubMenu in SubMenuWithExpansion.Items)
                        {
                            var FeatureMenu = SubMenu as SubMenuItem;
                            if (FeatureMenu != null)
                            {
                                FeatureMenu.Height = 40;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
        }
        /// <summary>
        /// Counts the groups that are visible before filtering. For each one it collapses the
        /// expansion and turns off AutoHideSiblingExpansion, which SearchBox_FieldUpdated turns
        /// back on afterwards. Collapsed groups are neither counted nor filtered.
        /// </summary>
        private int CountVisibleToolsMenuItems()
        {
            int SubMenuWithExpansionCount = 0;
            try
            {
                foreach (var subMenu in ToolsMenuItem.Items)
                {
                    var SubMenuWithExpansion = subMenu as SubMenuItemWithExpansion;
                    if (SubMenuWithExpansion != null && SubMenuWithExpansion.Visibility == Visibility.Visible)
                    {
                        SubMenuWithExpansion.ShowExpansion = false;
                        SubMenuWithExpansion.AutoHideSiblingExpansion = false;
                        SubMenuWithExpansionCount++;
                    }
                }
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
            return SubMenuWithExpansionCount;
        }
        /// <summary>
        /// Matches each feature header as a case-insensitive substring. A miss gets height 0, which
        /// hides the item while it stays in the menu; a match gets height 40. Returns true if at
        /// least one item matched. MaxHeight is reset to 320 first, so a group an earlier search
        /// shrank to 0 can show again.
        /// </summary>
        private bool FilterToolsMenuItemBySearchText(SubMenuItemWithExpansion SubMenuWithExpansion, string SearchText)
        {
            bool SubMenuWithExpansionVisible = false;
            SubMenuWithExpansion.MaxHeight = 320;
            try
            {
                foreach (var SubMenu in SubMenuWithExpansion.Items)
                {
                    var FeatureMenu = SubMenu as SubMenuItem;
                    if (FeatureMenu != null)
                    {
                        if (!FeatureMenu.Header.ToString().ToLower().Contains(SearchText.ToLower()))
                        {
                            FeatureMenu.Height = 0;
                        }
                        else
                        {
                            FeatureMenu.Height = 40;
                            SubMenuWithExpansionVisible = true;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
            return SubMenuWithExpansionVisible;
        }
        /// <summary>
        /// A visible group with a match is expanded. A group with no match is shrunk to MaxHeight 0
        /// and taken off the count. For example, three visible groups and a search that matches
        /// items in only one leave the count at 1.
        /// </summary>
        private void FilterAndExpandToolsMenuItems(string SearchText, ref int SubMenuWithExpansionCount)
        {
            try
            {
                foreach (var subMenu in ToolsMenuItem.Items)
                {
                    var SubMenuWithExpansion = subMenu as SubMenuItemWithExpansion;
                    if (SubMenuWithExpansion != null && SubMenuWithExpansion.Visibility == Visibility.Visible)
                    {
                        if (FilterToolsMenuItemBySearchText(SubMenuWithExpansion, SearchText))
                        {
                            SubMenuWithExpansion.ShowExpansion = true;
                        }
                        else
                        {
                            SubMenuWithExpansion.MaxHeight = 0;
                            SubMenuWithExpansionCount--;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
        }
        /// <summary>
        /// Empty text restores the full menu and stops there. Otherwise the visible groups are
        /// counted, filtered and counted down.
        /// </summary>
        private void SearchBox_FieldUpdated()
        {
            try
            {
                var SearchText = ToolsSearchBox.MyText;
                if (string.IsNullOrEmpty(SearchText))
                {
                    ResetToolsMenuItems();
                    return;
                }
                // Has to run before filtering, which only decrements the count it is given.
                var SubMenuWithExpansionCount = CountVisibleToolsMenuItems();
                FilterAndExpandToolsMenuItems(SearchText, ref SubMenuWithExpansionCount);
                // Zero means no visible group matched. The padding row is then swapped for the "no
                // matching tools" row, and back again once a group matches.
                if (SubMenuWithExpansionCount == 0)
                {
                    EmptySearch.Visibility = Visibility.Visible;
                    PaddingSpace.Visibility = Visibility.Collapsed;
                }
                else
                {
                    EmptySearch.Visibility = Visibility.Collapsed;
                    PaddingSpace.Visibility = Visibility.Visible;
                }
                // Turns AutoHideSiblingExpansion back on for every group, including those that
                // were not visible, after CountVisibleToolsMenuItems turned it off for the visible
                // ones.
                foreach (var subMenu in ToolsMenuItem.Items)
                {
                    var SubMenuWithExpansion = subMenu as SubMenuItemWithExpansion;
                    if (SubMenuWithExpansion != null)
                    {
                        SubMenuWithExpansion.AutoHideSiblingExpansion = true;
                    }
                }
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
        }

        /// <summary>
        /// Clears the focus flag that ToolsMenuItem_SubmenuOpened reads and restores the normal
        /// border brush; the got-focus handler below sets the flag and the focused brush.
        /// </summary>
        private void ToolsSearchBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            try
            {
                StreamerViewModel.ViewerUIStates.IsSearchBoxFocused = false;
                var BorderBrush = (SolidColorBrush)Application.Current.FindResource("CustomBorderBrushColor");
                ToolsSearchMenu.BorderBrush = BorderBrush;
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
        }

        private void ToolsSearchBox_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                StreamerViewModel.ViewerUIStates.IsSearchBoxFocused = true;
                var BorderBrush = (SolidColorBrush)Application.Current.FindResource("CustomOnFocusedBorderBrushColor");
                ToolsSearchMenu.BorderBrush = BorderBrush;
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
        }

        /// <summary>
        /// SubmenuClosed is a routed event, so it also reaches this handler when nested submenus
        /// close. Checking IsSubmenuOpen limits the reset to the tools menu itself closing, which
        /// leaves the search box empty for the next opening.
        /// </summary>
        private void ToolsMenuItem_SubmenuClosed(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!ToolsMenuItem.IsSubmenuOpen)
                {
                    ToolsSearchBox.MyText = string.Empty;
                    var BorderBrush = (SolidColorBrush)Application.Current.FindResource("CustomBorderBrushColor");
                    ToolsSearchMenu.BorderBrush = BorderBrush;
                }
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
        }

        /// <summary>
        /// Moves keyboard focus to the main window when the tools menu opens, unless the flag says
        /// the search box holds focus.
        /// </summary>
        private void ToolsMenuItem_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!StreamerViewModel.ViewerUIStates.IsSearchBoxFocused)
                {
                    Application.Current.MainWindow.Focus();
                }
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
        }
        #endregion

        #region Monitor Methods
        /// <summary>
        /// A current monitor above the monitor count makes this ask the view model for monitor 1
        /// and return without touching the menus. For example, with two monitors and current
        /// monitor 3, the command gets 1. Otherwise the check moves to the current monitor and its
        /// resolution submenu is rebuilt.
        /// </summary>
        private void MonitorDetails_SwitchedMonitor()
        {
            try
            {
                var CurrentMonitor = StreamerViewModel.MonitorDetails.CurrentMonitor;
                var MonitorCount = StreamerViewModel.MonitorDetails.MonitorCount;
                if (CurrentMonitor > MonitorCount)
                {
                    StreamerViewModel.MenuItemsCommandsHelper.ChooseMonitor.Execute(1);
                    return;
                }
                ChooseMonitorMenu(CurrentMonitor);
                MonitorDetails_MonitorListUpdated();
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
        }

        /// <summary>
        /// Rebuilds the monitor submenu, then checks the current resolution using the same
        /// "_monitor_WxH" name form that PopulateScreenResolutionMenu builds. Nothing is checked if
        /// the map has no entry for the current monitor.
        /// </summary>
        private void MonitorDetails_MonitorDetailsUpdated()
        {
            try
            {
                var CurrentMonitor = StreamerViewModel.MonitorDetails.CurrentMonitor;
                var CurrentScreenResolution = StreamerViewModel.MonitorDetails.CurrentScreenResolution;
                PopulateMonitorMenu(CurrentMonitor);
                if (CurrentScreenResolution.ContainsKey(CurrentMonitor))
                {
                    var MenuName = string.Format("_{0}_{1}", CurrentMonitor, CurrentScreenResolution[CurrentMonitor].Replace(" x ", "x"));
                    ChooseScreenResolutionMenu(MenuName, CurrentScreenResolution[CurrentMonitor]);
                }
            }
            catch (Exception exception)
            {
                CrashHandler.Instance.HandleCrash(CrashHandlingArgument.RelaunchNewUI, exception);
            }
        }
        #endregion

        #endregion
    }
}
