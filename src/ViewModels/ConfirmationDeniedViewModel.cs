/*
 * View model for a view that needs no state or commands.
 */
namespace ViewerUI.ViewModels
{
    public class ConfirmationDeniedViewModel : ViewModelBase
    {
        public ConfirmationDeniedViewModel()
        {

        }
    }
}
