/*
 * Base for view models: a property setter that calls SetProperty stores the new value and raises
 * PropertyChanged with the caller's name.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RENDANOR.LTT.ViewModels.Base
{
    public class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores the value and notifies only when it has changed.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Uses the type's default equality, so an equal value raises nothing and returns
            // false.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            // The field is written before the event, so handlers see the new value.
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
