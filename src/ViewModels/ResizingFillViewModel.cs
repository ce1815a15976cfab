/*
 * View model with no state; its view needs nothing bound.
 */
namespace ViewerUI.ViewModels
{
    public class ResizingFillViewModel : ViewModelBase
    {
        public ResizingFillViewModel()
        {

        }
    }
}
