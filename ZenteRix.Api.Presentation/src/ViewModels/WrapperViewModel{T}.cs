using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// A bindable view model over one object of type <typeparamref name="T"/> (its <see cref="Model"/>).
    /// </summary>
    public abstract class WrapperViewModel<T> : INotifyPropertyChanged
    {
        private T model;

        protected WrapperViewModel()
        {
        }

        protected WrapperViewModel(T model)
        {
            this.model = model;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public T Model
        {
            get => model;
            protected set => SetProperty(ref model, value);
        }

        protected virtual bool SetProperty<TValue>(ref TValue field, TValue value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<TValue>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// As the named form, with event args kept by the caller (no new args for each change).
        /// </summary>
        protected bool SetProperty<TValue>(ref TValue field, TValue value, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (EqualityComparer<TValue>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            OnPropertyChanged(propertyChangedEventArgs);
            return true;
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs propertyChangedEventArgs)
        {
            PropertyChanged?.Invoke(this, propertyChangedEventArgs);
        }
    }
}
