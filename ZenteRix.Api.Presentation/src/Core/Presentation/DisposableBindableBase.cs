using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ZenteRix.Api.Core.System;

namespace ZenteRix.Api.Core.Presentation
{
    /// <summary>
    /// A bindable object (property change notification) that is disposed once; disposing releases its
    /// change subscribers.
    /// </summary>
    public abstract class DisposableBindableBase : DisposableBase, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets the field and notifies the change; returns false, notifying nothing, when the value is unchanged.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Sets the field and notifies the change with the given arguments (kept by callers that raise them often); returns
        /// false, notifying nothing, when the value is unchanged.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyChangedEventArgs);
            return true;
        }

        /// <summary>
        /// Sets the field and, when it changed, notifies it and runs <paramref name="onChanged"/>.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, Action onChanged, [CallerMemberName] string propertyName = null)
        {
            if (!SetProperty(ref field, value, propertyName))
            {
                return false;
            }

            onChanged?.Invoke();
            return true;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Tells bindings that each of the properties changed.
        /// </summary>
        protected void OnPropertiesChanged(IEnumerable<string> propertyNames)
        {
            foreach (var propertyName in propertyNames)
            {
                OnPropertyChanged(propertyName);
            }
        }

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            OnPropertyChanged(propertyName);
        }

        protected override void OnDisposeManagedResources()
        {
            PropertyChanged = null;
        }
    }
}
