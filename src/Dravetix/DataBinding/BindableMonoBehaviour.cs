/*
 * Gives MonoBehaviour view models a PropertyChanged event that SetProperty raises only on a real
 * change.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Dravetix.DataBinding
{
    /// <summary>
    /// Base of view models that live on a GameObject; same change notification as BindableObject.
    /// </summary>
    public class BindableMonoBehaviour : MonoBehaviour, INotifyPropertyChanged
    {
        public event Action<object, string> PropertyChanged;

        /// <summary>
        /// CallerMemberName fills propertyName, so a setter of a property named Score passes
        /// "Score" without spelling it out.
        /// </summary>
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
            // Copied to a local so an unsubscribe between the check and the call cannot leave the
            // handler null.
            var handler = PropertyChanged;

            if (handler != null)
                handler(this, propertyName);
        }

        protected void NotifyAllPropertiesChanged()
        {
            // Sent once with a null name rather than once per property.
            NotifyPropertyChanged(null);
        }
    }
}
