/*
 * Lets view models raise binding change notifications by passing the changed property's name to
 * OnPropertyChanged.
 */
using System.ComponentModel;

namespace ViewerUI.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
