/*
 * Base class for view models that lets a property setter store a value and raise PropertyChanged
 * in one call.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Tormeto.SP.UI.Analys.ViewModel
{
    /// <summary>
    /// Raises PropertyChanged for a property whose value really changes.
    /// </summary>
    public abstract class NotifyingObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Set<T>(ref T field, T value, string propertyName)
        {
            // EqualityComparer uses the type's own Equals, so strings compare by content and
            // setting null over null raises nothing.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            OnPropertyChanged(propertyName);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
