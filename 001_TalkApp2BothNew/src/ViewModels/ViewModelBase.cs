/*
 * Base for view models that raise PropertyChanged only when a stored value actually changes.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace TalkApp2BothNew.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Equal values, compared by object.Equals, return false and raise no event;
            // CallerMemberName supplies the property name.
            if (object.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
