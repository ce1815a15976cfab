/*
 * Holds the view model the window currently shows and raises CurrentViewModelChanged after each
 * assignment, so listeners can swap the displayed view; NavigateTo wraps that assignment, logging
 * and calling the crash handler if it throws.
 */
using System;
using ViewerUI.Services.CrashHandler;
using ViewerUI.Services.Logging;
using ViewerUI.ViewModels;

namespace ViewerUI.Stores
{
    public class NavigationStore
    {
        private ViewModelBase _currentViewModel;

        public event Action CurrentViewModelChanged;
        public ViewModelBase CurrentViewModel
        {
            get
            {
                return _currentViewModel;
            }

            set
            {
                _currentViewModel = value;
                // Raised even when the new value equals the old one or is null, because the setter
                // makes no comparison.
                CurrentViewModelChanged?.Invoke();
            }
        }

        internal void NavigateTo(ViewModelBase ViewModel)
        {
            try
            {
                CurrentViewModel = ViewModel;
            }
            catch (Exception Ex)
            {
                Logger.Fatal("Fatal Error: " + Ex.StackTrace + "\nErrorMessage: " + Ex.Message);
                CrashHandler.Instance?.HandleCrash(CrashHandlingArgument.LaunchOldUI, null);
            }
        }
    }
}
