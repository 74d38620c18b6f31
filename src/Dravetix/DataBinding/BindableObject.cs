/*
 * Serves as the base of view models that announce changes through this library's
 * INotifyPropertyChanged: SetProperty writes a backing field only when the value differs by
 * default equality, then raises PropertyChanged with the calling property's name, and
 * NotifyAllPropertiesChanged raises it with a null name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Dravetix.DataBinding
{
    /// <summary>
    /// Base of plain view models: SetProperty stores a changed value and raises PropertyChanged.
    /// </summary>
    public class BindableObject : INotifyPropertyChanged
    {
        public event Action<object, string> PropertyChanged;

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            NotifyPropertyChanged(propertyName);
            return true;
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            // Copied to a local so that the null check and the call use the same delegate.
            var handler = PropertyChanged;

            if (handler != null)
                handler(this, propertyName);
        }

        protected void NotifyAllPropertiesChanged()
        {
            NotifyPropertyChanged(null);
        }
    }
}
