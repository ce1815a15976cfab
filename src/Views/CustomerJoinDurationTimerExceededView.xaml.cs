using System.Windows.Controls;
using ViewerUI.ViewModels;

namespace ViewerUI.Views {
    /// <summary>
    /// Interaction logic for CustomerJoinDurationTimerExceededView.xaml
    /// </summary>
    public partial class CustomerJoinDurationTimerExceededView : UserControl {
        /// <summary>
        /// The control holds no logic of its own and only loads its empty XAML layout.
        /// </summary>
        public CustomerJoinDurationTimerExceededView() {
            InitializeComponent();
        }
    }
}
