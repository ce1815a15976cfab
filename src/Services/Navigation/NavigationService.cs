/*
 * Switches the app's current view model by assigning a prebuilt view model to the shared
 * NavigationStore. The view model is created once, in the constructor, so every Navigate call
 * shows that same instance.
 */
using System;
using ViewerUI.Stores;
using ViewerUI.ViewModels;
using System.Threading.Tasks;
using ViewerUI.Services.Logging;

namespace ViewerUI.Services.Navigation
{
    public class NavigationService< ViewModel > where ViewModel : ViewModelBase
    {
        private readonly NavigationStore navigationStore;
        private readonly ViewModel CurrentViewModel;

        public NavigationService(NavigationStore navigationStore, Func<ViewModel> CreateNewViewModelToNavigate)
        {
            try
            {
                this.navigationStore = navigationStore;
                // The factory runs here once, not on each navigation.
                CurrentViewModel = CreateNewViewModelToNavigate.Invoke();
            }
            catch (Exception Ex)
            {
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
            }
        }

        public async Task<bool> Navigate()
        {
            try
            {
                // Task.Delay(0) completes at once, so the method runs synchronously up to the
                // assignment.
                await Task.Delay(0);

                // Setting the store's property is what changes the displayed view; the method
                // returns true unless this throws.
                navigationStore.CurrentViewModel = CurrentViewModel;

                return true;
            }
            catch (Exception Ex)
            {
                Logger.Fatal($"Fatal Error: {Ex.StackTrace}\nErrorMessage: {Ex.Message}");
                return false;
            }
        }
    }
}
