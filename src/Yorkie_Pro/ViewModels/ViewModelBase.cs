/*
 * Base for the view models here: it raises PropertyChanged with a given property name, does
 * nothing when nobody subscribes, and offers RaisePropertyChanged as an overridable alias.
 */
using System.ComponentModel;

namespace Yorkie_Pro.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        
        public virtual void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
