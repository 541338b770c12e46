namespace ZenteRix.Plugins.EventDisplay.View.Behaviours
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    using ZenteRix.Api;
    using ZenteRix.Platform.Presentation.Wpf.Converters;
    using ZenteRix.Plugins.EventDisplay.ViewModel;

    using Microsoft.Xaml.Behaviors;

    /// <summary>
    /// Binds the dynamic columns of the timeseries to a dictionary of times series column item view models.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class DataGridColumnBindingBehavior : Behavior<DataGrid>
    {
        /// <summary>
        /// Adds the number of static columns to each parameter column's display index, so parameter
        /// columns stay after the fixed ones.
        /// </summary>
        private DoubleAdditionConverter doubleAdditionConverter;

        #region Dependency Properties

        public static readonly DependencyProperty ColumnItemViewModelsProperty =
           DependencyProperty.Register(
          nameof(ColumnItemViewModels),
         typeof(ObservableDictionary<Guid, ParameterColumnViewModel>),
         typeof(DataGridColumnBindingBehavior),
         new PropertyMetadata(null, ColumnItemViewModelsPropertyChanged));

        /// <summary>
        /// Gets or sets the <see cref="Guid"/> of the column.
        /// </summary>
        public static readonly DependencyProperty IdProperty = DependencyProperty.RegisterAttached(
            "Id",
            typeof(Guid),
            typeof(DataGridColumnBindingBehavior),
            new PropertyMetadata(Guid.Empty));

        /// <summary>
        /// Gets or sets the <see cref="ParameterColumnViewModel"/> of the column.
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty = DependencyProperty.RegisterAttached(
            nameof(ViewModel),
            typeof(ParameterColumnViewModel),
            typeof(DataGridColumnBindingBehavior),
            new PropertyMetadata(null));

        #endregion

        #region Properties

        public ObservableDictionary<Guid, ParameterColumnViewModel> ColumnItemViewModels
        {
            get
            {
                return (ObservableDictionary<Guid, ParameterColumnViewModel>)GetValue(ColumnItemViewModelsProperty);
            }

            set
            {
                SetValue(ColumnItemViewModelsProperty, value);
            }
        }

        public static Guid GetId(DependencyObject element)
        {
            return (Guid)element.GetValue(IdProperty);
        }

        public static ParameterColumnViewModel GetViewModel(DependencyObject element)
        {
            return (ParameterColumnViewModel)element.GetValue(ViewModelProperty);
        }

        public static void SetId(DependencyObject element, Guid value)
        {
            element.SetValue(IdProperty, value);
        }

        public static void SetViewModel(DependencyObject element, ParameterColumnViewModel value)
        {
            element.SetValue(ViewModelProperty, value);
        }

        #endregion

        #region Overrides of Behavior

        protected override void OnAttached()
        {
            base.OnAttached();

            doubleAdditionConverter = new DoubleAdditionConverter();

            // Setup columns if some are already there.
            if (ColumnItemViewModels != null && ColumnItemViewModels.Count > 0)
            {
                foreach (var viewModel in ColumnItemViewModels.Values)
                {
                    AddViewFor(viewModel);
                }
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Adds a view represenation of the view model.
        /// </summary>
        /// <param name="columnViewModelViewModel">
        /// The column View Model.
        /// </param>
        private void AddViewFor(ParameterColumnViewModel columnViewModelViewModel)
        {
            // Column view models can change off the UI thread, so adding a column is re-posted to
            // the dispatcher instead of touching the grid directly.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new AddViewForDelegate(AddViewFor), columnViewModelViewModel);
                return;
            }

            // When this runs later through the dispatcher, the behaviour may have been detached in
            // the meantime.
            if (this.AssociatedObject == null)
            {
                return;
            }

            var columnView = new DataGridTextColumn();

            // Set up key/viewmodel
            SetId(columnView, columnViewModelViewModel.Identifier);
            // The id stored on the column is what FindViewOf matches on when the column is removed
            // later.
            SetViewModel(columnView, columnViewModelViewModel);

            columnView.Header = columnViewModelViewModel.Header;

            // Bind the width.
            var columnViewModelWidthToColumnWidthBinding = new Binding("Width")
            {
                Mode = BindingMode.TwoWay,
                Source = columnViewModelViewModel,
                UpdateSourceTrigger = UpdateSourceTrigger.Default
            };
            BindingOperations.SetBinding(columnView, 
                DataGridColumn.WidthProperty,
                columnViewModelWidthToColumnWidthBinding);

            // Two-way, so a column the user drags changes the view model's index too, with the
            // static column offset applied in each direction.
            var columnDisplayIndexBinding =
                new Binding("DisplayIndex")
                {
                    Mode = BindingMode.TwoWay,
                    Source = columnViewModelViewModel,
                    UpdateSourceTrigger = UpdateSourceTrigger.Default,
                    Converter = doubleAdditionConverter,
                    ConverterParameter = Constants.DefaultNumberOfStaticColumns
                };
            BindingOperations.SetBinding(columnView, DataGridColumn.DisplayIndexProperty, columnDisplayIndexBinding);

            // Bind the actual binding
            columnView.Binding = columnViewModelViewModel.Binding;
            this.AssociatedObject.Columns.Add(columnView);
        }

        /// <summary>
        /// Called when the time series ColumnItem view models are changed from the view model.
        /// </summary>
        /// <param name="dependencyObject">
        /// The dependency Object.
        /// </param>
        /// <param name="dependencyPropertyChangedEventArgs">
        /// The dependency Property Changed Event Args.
        /// </param>
        private static void ColumnItemViewModelsPropertyChanged(
            DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var dataGridTimeSeriesBehavior = dependencyObject as DataGridColumnBindingBehavior;
            if (dataGridTimeSeriesBehavior == null)
            {
                return;
            }

            var oldColumnItemsViewModels = dependencyPropertyChangedEventArgs.OldValue as ObservableDictionary<Guid, ParameterColumnViewModel>;
            var newColumnItemsViewModels = dependencyPropertyChangedEventArgs.NewValue as ObservableDictionary<Guid, ParameterColumnViewModel>;

            if (oldColumnItemsViewModels != null)
            {
                // The old dictionary is unsubscribed so replacing it stops its changes from adding
                // or removing columns in this grid.
                oldColumnItemsViewModels.CollectionChanged -= dataGridTimeSeriesBehavior.HandleViewModelColumnItemsViewModelsChanged;
            }

            if (newColumnItemsViewModels != null)
            {
                // Make sure that any new items have columns display.
                foreach (var columnItem in newColumnItemsViewModels.Values)
                {
                    // Columns are added for the existing entries before subscribing, so each entry
                    // gets one column, not one from here and another from the change event.
                    dataGridTimeSeriesBehavior.AddViewFor(columnItem);
                }

                newColumnItemsViewModels.CollectionChanged += dataGridTimeSeriesBehavior.HandleViewModelColumnItemsViewModelsChanged;
            }
        }

        /// <summary>
        /// Finds the data grid column.
        /// </summary>
        /// <param name="columnViewModelViewModel">
        /// The column view model.
        /// </param>
        /// <returns>
        /// The <see cref="DataGridTextColumn"/>.
        /// </returns>
        private DataGridTextColumn FindViewOf(ParameterColumnViewModel columnViewModelViewModel)
        {
            // Runs synchronously on the UI thread because grid columns may only be read there;
            // returns null when no column carries this id.
            return (DataGridTextColumn)
                this.Dispatcher.Invoke(
                    new Func<DataGridColumn>(
                        () => this.AssociatedObject.Columns.FirstOrDefault(
                            s => Equals(GetId(s), columnViewModelViewModel.Identifier))));
        }

        /// <summary>
        /// Called when the ItemsControl's LogEvents collection has changed. Used for keeping the UI's
        /// collection up-to-date.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The notify collection changed event args.</param>
        private void HandleViewModelColumnItemsViewModelsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(
                        new NotifyCollectionChangedEventHandler(this.HandleViewModelColumnItemsViewModelsChanged),
                        sender,
                        e);
                    return;
                }

                // A reset removes every parameter column from the grid, keeping the static ones, and then
                // rebuilds only the parameter columns.
                foreach (var column in this.AssociatedObject.Columns.Where(c => GetViewModel(c) != null).ToList())
                {
                    this.AssociatedObject.Columns.Remove(column);
                }

                foreach (var x in this.ColumnItemViewModels.Values)
                {
                    this.AddViewFor(x);
                }

                return;
            }

            if (e.OldItems != null)
            {
                // Entries arrive as key/value pairs; removals are handled before additions so a
                // replaced entry ends up with one column.
                foreach (var removedKvp in e.OldItems.Cast<KeyValuePair<Guid, ParameterColumnViewModel>>())
                {
                    this.RemoveViewOf(removedKvp.Value);
                }
            }

            if (e.NewItems != null)
            {
                foreach (var addedKvp in e.NewItems.Cast<KeyValuePair<Guid, ParameterColumnViewModel>>())
                {
                    this.AddViewFor(addedKvp.Value);
                }
            }
        }

        /// <summary>
        /// Removes the view of the specified column view model.
        /// </summary>
        /// <param name="columnViewModelViewModel">
        /// The column view model.
        /// </param>
        private void RemoveViewOf(ParameterColumnViewModel columnViewModelViewModel)
        {
            var columnView = this.FindViewOf(columnViewModelViewModel);
            if (columnView != null)
            {
                this.Dispatcher.Invoke(
                    new Func<bool>(() => this.AssociatedObject.Columns.Remove(columnView)));
            }
        }

        private delegate void AddViewForDelegate(ParameterColumnViewModel columnViewModelViewModel);

        #endregion
    }
}
