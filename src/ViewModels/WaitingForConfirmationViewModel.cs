/*
 * View model with no state or commands of its own.
 */
namespace ViewerUI.ViewModels
{
    public class WaitingForConfirmationViewModel : ViewModelBase
    {
        public WaitingForConfirmationViewModel()
        {

        }
    }
}
