/*
 * View model with no properties or commands for its view.
 */
namespace ViewerUI.ViewModels
{
    public class LoadingSplashViewModel : ViewModelBase
    {
        public LoadingSplashViewModel()
        {

        }
    }
}
