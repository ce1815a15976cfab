/*
 * View model with no state or commands of its own.
 */
namespace ViewerUI.ViewModels
{
    public class ServerNotReachableViewModel : ViewModelBase
    {
        public ServerNotReachableViewModel()
        {

        }
    }
}
