using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Media;
using ZenteRix.Api.Core;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Workbooks;

namespace ZenteRix.Api.Presentation.Displays
{
    /// <summary>
    /// Base of the display properties view models: the edited display, and changes handed to it only while
    /// it is the selected display.
    /// </summary>
    public abstract class DisplayPropertiesViewModelBase : DisposableBindableBase, IDisplayPropertiesViewModel, IDynamicPropertyStateProvider
    {
        private IDisplayViewModel displayViewModel;
        private AtlasColor defaultBackgroundColor;

        protected DisplayPropertiesViewModelBase(IDisplayPropertyService displayPropertyService, IWorkbookService workbookService,
            ISignalBus signalBus)
        {
            DisplayPropertyService = displayPropertyService;
            WorkbookService = workbookService;
            SignalBus = signalBus;
        }

        public IDisplayViewModel DisplayViewModel => displayViewModel;

        /// <summary>
        /// Raised when another display's view model is set for editing.
        /// </summary>
        public event EventHandler DisplayViewModelChanged;

        protected FontFamilyConverter FontFamilyConverter { get; } = new FontFamilyConverter();

        protected IDisplayPropertyService DisplayPropertyService { get; }

        protected IWorkbookService WorkbookService { get; }

        protected ISignalBus SignalBus { get; }

        /// <summary>
        /// Subscriptions and other objects disposed with the properties view model.
        /// </summary>
        protected CompositeDisposable Disposables { get; } = new CompositeDisposable();

        public virtual void SetDisplayViewModel(IDisplayViewModel displayViewModel)
        {
            this.displayViewModel = displayViewModel;
            if (displayViewModel != null)
            {
                SyncDefaultValues();
            }

            DisplayViewModelChanged?.Invoke(this, EventArgs.Empty);

            // Every property is read from the new display.
            NotifyPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Restores the display's properties to the defaults kept by <see cref="SyncDefaultValues"/>.
        /// </summary>
        public ICommand ResetCommand => new DelegateCommand(Reset);

        /// <summary>
        /// Whether the property cannot be edited: the properties of a display that is not selected are read-only.
        /// </summary>
        public virtual bool GetPropertyReadOnly(string propertyName)
        {
            return displayViewModel == null || !displayViewModel.IsSelected;
        }

        /// <summary>
        /// Restores the background colour kept as default; an override restores its own properties after the base.
        /// </summary>
        /// <summary>
        /// Whether the property's value can be made the default of every display of the kind: by default each property
        /// that can be written.
        /// </summary>
        public virtual bool GetPropertyCanMakeGlobal(string propertyName)
        {
            return DynamicPropertyStates.CanMakeGlobal(this, propertyName);
        }

        /// <summary>
        /// Whether the property offers a list of values to pick from: by default the properties of an enumeration or
        /// yes/no type.
        /// </summary>
        public virtual bool GetPropertyHasStandardValues(string propertyName)
        {
            return DynamicPropertyStates.HasStandardValues(this, propertyName);
        }

        /// <summary>
        /// The values the property offers: by default an enumeration's values, or false and true; null for other types.
        /// </summary>
        public virtual IEnumerable GetPropertyStandardValues(string propertyName)
        {
            return DynamicPropertyStates.StandardValues(this, propertyName);
        }

        /// <summary>
        /// Whether the property shows in the grid: by default each browsable property.
        /// </summary>
        public virtual bool GetPropertyVisible(string propertyName)
        {
            return DynamicPropertyStates.Visible(this, propertyName);
        }

        /// <summary>
        /// The text conversions of the properties' values: a display's own properties have none.
        /// </summary>
        public virtual IEnumerable GetPropertyTextConversions()
        {
            return new object[0];
        }

        protected virtual void Reset()
        {
            if (displayViewModel != null && displayViewModel.IsSelected)
            {
                displayViewModel.BackgroundColor = defaultBackgroundColor;
            }

            NotifyPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Keeps the display's current values as the defaults that <see cref="Reset"/> restores.
        /// </summary>
        protected virtual void SyncDefaultValues()
        {
            defaultBackgroundColor = displayViewModel.BackgroundColor;
        }

        /// <summary>
        /// Applies a changed value to the display, when the display is selected, and notifies the property.
        /// </summary>
        /// <summary>
        /// Whether the display shows its title bar.
        /// </summary>
        public virtual bool TitleBarVisible
        {
            get => displayViewModel?.TitleBarVisible ?? true;
            set => SetPropertyValue(TitleBarVisible, value, v => displayViewModel.TitleBarVisible = v);
        }

        /// <summary>
        /// Applies the new value to the selected display when it differs from the current one; true when it was applied.
        /// </summary>
        protected bool SetPropertyValue<T>(T currentValue, T newValue, Action<T> apply, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(currentValue, newValue) || displayViewModel == null || !displayViewModel.IsSelected)
            {
                return false;
            }

            apply(newValue);
            NotifyPropertyChanged(propertyName);
            return true;
        }

        protected override void OnDisposeManagedResources()
        {
            Disposables.Dispose();
            base.OnDisposeManagedResources();
        }
    }
}
