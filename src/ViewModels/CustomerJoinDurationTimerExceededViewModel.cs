/*
 * View model with no state or commands of its own.
 */
namespace ViewerUI.ViewModels
{
    public class CustomerJoinDurationTimerExceededViewModel : ViewModelBase
    {
        public CustomerJoinDurationTimerExceededViewModel()
        {

        }
    }
}
