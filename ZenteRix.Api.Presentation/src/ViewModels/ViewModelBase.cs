using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Model;

namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// A view model over a model object of the workbook.
    /// </summary>
    public abstract class ViewModelBase : DisposableBindableBase, IViewModel
    {
        private readonly Dictionary<(EventHandler<PropertyChangedEventArgs> Handler, string PropertyName), PropertyChangedEventHandler> propertySubscriptions =
            new Dictionary<(EventHandler<PropertyChangedEventArgs> Handler, string PropertyName), PropertyChangedEventHandler>();
        private bool isBusy;

        protected ViewModelBase()
        {
            // IsValid follows every other property change: Validate() runs again and IsValid is raised
            // when its answer changes.
            PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(IsValid))
                {
                    return;
                }

                var valid = Validate();
                if (valid != IsValid)
                {
                    IsValid = valid;
                    OnPropertyChanged(nameof(IsValid));
                }
            };
        }

        public ModelBase Model { get; private set; }

        /// <summary>
        /// Raised when the view model is disposed, so that what holds it can let it go.
        /// </summary>
        public event EventHandler Disposed;

        /// <summary>
        /// Subscriptions and other objects disposed with the view model.
        /// </summary>
        protected CompositeDisposable Disposables { get; } = new CompositeDisposable();

        /// <summary>
        /// The view model's own identifier (one per instance).
        /// </summary>
        public Guid InstanceIdentifier { get; protected set; } = Guid.NewGuid();

        /// <summary>
        /// True while the view model runs work that the view shows as busy.
        /// </summary>
        public bool IsBusy
        {
            get => isBusy;
            set => SetProperty(ref isBusy, value);
        }

        /// <summary>
        /// Whether the view model's values are valid, as <see cref="Validate"/> last found.
        /// </summary>
        public bool IsValid { get; private set; } = true;

        /// <summary>
        /// Checks the view model's values and keeps the answer in <see cref="IsValid"/>.
        /// </summary>
        public bool CheckValid()
        {
            IsValid = Validate();
            OnPropertyChanged(nameof(IsValid));
            return IsValid;
        }

        /// <summary>
        /// Whether the values are valid; an override checks its own after the base.
        /// </summary>
        protected virtual bool Validate()
        {
            return !IsDisposed;
        }

        /// <summary>
        /// Calls the handler on each change of the named property, until it is unsubscribed with the same handler and name.
        /// </summary>
        public void SubscribeToPropertyChanged(EventHandler<PropertyChangedEventArgs> handler, string propertyName)
        {
            PropertyChangedEventHandler subscription = (sender, e) =>
            {
                if (e.PropertyName == propertyName)
                {
                    handler(sender, e);
                }
            };
            UnsubscribeFromPropertyChanged(handler, propertyName);
            propertySubscriptions[(handler, propertyName)] = subscription;
            PropertyChanged += subscription;
        }

        public void UnsubscribeFromPropertyChanged(EventHandler<PropertyChangedEventArgs> handler, string propertyName)
        {
            if (propertySubscriptions.Remove((handler, propertyName), out var subscription))
            {
                PropertyChanged -= subscription;
            }
        }

        protected override void OnDisposeManagedResources()
        {
            Disposed?.Invoke(this, EventArgs.Empty);
            Disposables.Dispose();
            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// Tells bindings that each value of the model may have changed.
        /// </summary>
        protected void NotifyModelPropertiesChanged()
        {
            if (Model == null)
            {
                return;
            }

            foreach (var name in Model.Values.Keys.ToList())
            {
                OnPropertyChanged(name);
            }
        }

        public virtual void SetModel(ModelBase model)
        {
            Model = model;
            OnPropertyChanged(nameof(Model));
        }
    }
}
