using System;

namespace Dravetix.DataBinding
{
    /// <summary>
    /// Raised with the sender and the name of the property that changed; a null name means every
    /// property.
    /// </summary>
    public interface INotifyPropertyChanged
    {
        event Action<object, string> PropertyChanged;
    }
}
