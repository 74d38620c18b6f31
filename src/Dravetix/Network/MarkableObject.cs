using System;
using System.Collections.Generic;

namespace Dravetix.Network
{
    /// <summary>
    /// Tracks which fields changed since the last Serialize: each SetProperty that stores a new
    /// value sets the bit of its field index in dirtyFlags.
    /// </summary>
    public class MarkableObject
    {
        protected int dirtyFlags;

        protected void SetProperty<T>(ref T field, T value, int index)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
            dirtyFlags |= 1 << index;
        }

        protected void SetProperty<T>(T oldValue, T newValue, Action<T> setter, int index)
        {
            if (EqualityComparer<T>.Default.Equals(oldValue, newValue))
            {
                return;
            }

            setter(newValue);
            dirtyFlags |= 1 << index;
        }
    }
}
