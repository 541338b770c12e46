/*
 * Exposes a circuit display's settings to a property grid, passing each get and set through to the
 * underlying display view model by way of SetPropertyValue. The list of circuits comes from the
 * circuit service at construction and is reloaded whenever that service raises a change event. The
 * list is also offered as the pick list for CircuitFile. Any notification for CircuitFile
 * schedules notifications for CircuitPath and CircuitTimeStamp on the dispatcher, so those
 * read-only rows follow the selection. UseGlobalCircuitDefinition decides whether CircuitFile can
 * be edited, and categories are sorted by a fixed rank rather than alphabetically.
 */
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;
using ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid;
using ZenteRix.Plugins.Circuit.Common;
using ZenteRix.Plugins.CircuitDisplay.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Reactive.Concurrency;
using System.Windows.Media;

namespace ZenteRix.Plugins.CircuitDisplay.ViewModels
{
    internal sealed class CircuitDisplayPropertiesViewModel : DisplayPropertiesViewModelBase<CircuitDisplayViewModel>, IConfigurationSortComparer
    {
        private readonly ICircuitService circuitService;

        /// <summary>
        /// Ranks the categories as General 0, Data 1, Circuit 2. The keys are the resource texts
        /// themselves, so the three texts must differ, because the collection initializer's Add
        /// throws on a duplicate key when the type is first used.
        /// </summary>
        private static readonly Dictionary<string, int> OrderedCategories = new Dictionary<string, int>
        {
            { Resources.DisplayPropertyCategoryGeneral, 0 },
	        { Resources.DisplayPropertyCategoryData, 1 },
            { Resources.DisplayPropertyCategoryCircuit, 2 }
        };

        #region Public Properties

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryData), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyDateAutoRefreshRateHzName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyDataAutoRefreshRateHzDescription), typeof(Resources))]
        [Display(Order = 0)]
        public AutoDataRefreshRatesHz AutoDataRefreshRateHz
        {
            get { return ViewModel.AutoDataRefreshRateHz; }
            set { SetPropertyValue(AutoDataRefreshRateHz, value, v => ViewModel.AutoDataRefreshRateHz = v); }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryGeneral), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyDisplayBackgroundColorName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyDisplayBackgroundColorDescription), typeof(Resources))]
        [Editor(typeof(AtlasColorPropertyEditor), typeof(ActiproSoftware.Windows.Controls.Grids.PropertyEditors.PropertyEditor))]
        [Display(Order = 2)]
        public Color BackgroundColor
        {
            // Converts between the WPF media colour and the view model's colour type on every get
            // and set. Nothing is cached here.
            get { return ViewModel.BackgroundColor.ToMediaColor(); }
            set { SetPropertyValue(BackgroundColor, value, v => ViewModel.BackgroundColor = v.ToAtlasColor()); }
        }

        /// <summary>
        /// Assigned once in the constructor and hidden from the grid, which reads it to order the
        /// categories.
        /// </summary>
        [Browsable(false)]
        public ISortComparer SortComparer { get; }

        #endregion

        #region Constructor

        public CircuitDisplayPropertiesViewModel(ICircuitService circuitService, IDisplayPropertyService displayPropertyService,
            IWorkbookService workbookService, IDispatcherSchedulerProvider dispatcherSchedulerProvider, ISignalBus signalBus)
           : base(displayPropertyService, workbookService, signalBus)
        {
            SortComparer = new OrderedCategorySortComparer(OrderedCategories);
            this.circuitService = circuitService;
            // Both handlers are attached before the first load below, and each one replaces the
            // whole list rather than patching it.
            this.circuitService.CircuitChanged += HandleCircuitChanged;
            this.circuitService.CircuitCollectionChanged += HandleCircuitCollectionChanged;
            Circuits = this.circuitService.GetCircuits();
            // Listens to this object's own notifications, so every path that announces CircuitFile
            // also refreshes the path and timestamp rows. That includes the setter,
            // SetDisplayViewModel, both service handlers and UseGlobalCircuitDefinition.
            PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(CircuitFile))
                {
                    // The two notifications are queued on the dispatcher scheduler instead of
                    // being raised inside the current PropertyChanged call, so they arrive after
                    // it returns.
                    Scheduler.Schedule(dispatcherSchedulerProvider.Dispatcher, () =>
                    {
                        NotifyPropertyChanged(nameof(CircuitPath));
                        NotifyPropertyChanged(nameof(CircuitTimeStamp));
                    });
                }
            };
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returning true makes the grid show CircuitFile as a choice list, which is filled by
        /// GetPropertyStandardValues below.
        /// </summary>
        public override bool GetPropertyHasStandardValues(string propertyName)
        {
            if (propertyName == nameof(CircuitFile))
            {
                return true;
            }

            return base.GetPropertyHasStandardValues(propertyName);
        }

        public override bool GetPropertyReadOnly(string propertyName)
        {
            if (propertyName == nameof(CircuitFile))
            {
                // CircuitFile is locked while the global circuit definition is in use and editable
                // otherwise. The result is re-read when the UseGlobalCircuitDefinition setter
                // announces CircuitFile.
                return UseGlobalCircuitDefinition;
            }

            return base.GetPropertyReadOnly(propertyName);
        }

        public override IEnumerable GetPropertyStandardValues(string propertyName)
        {
            if (propertyName == nameof(CircuitFile))
            {
                // Returns the latest list as it stands, and that list is swapped out whenever the
                // circuit service reports a change.
                return Circuits;
            }

            return base.GetPropertyStandardValues(propertyName);
        }

        public override void SetDisplayViewModel(IDisplayViewModel displayViewModel)
        {
            // The base call swaps in the new view model first, so the CircuitFile notification,
            // and through it the path and timestamp rows, reflect the new display.
            base.SetDisplayViewModel(displayViewModel);
            NotifyPropertyChanged(nameof(CircuitFile));
        }

        #endregion

        #region Command Handlers

        private void HandleCircuitChanged(object sender, CircuitData e)
        {
            // The list is reloaded and the selection re-announced, so the path and timestamp
            // rows pick up the changed circuit data.
            Circuits = circuitService.GetCircuits();
            NotifyPropertyChanged(nameof(CircuitFile));
        }

        private void HandleCircuitCollectionChanged(object sender, EventArgs e)
        {
            Circuits = circuitService.GetCircuits();
            // Besides announcing CircuitFile, this raises CircuitPath at once, ahead of the
            // CircuitPath notification queued by the constructor's handler.
            NotifyPropertyChanged(nameof(CircuitFile));
            NotifyPropertyChanged(nameof(CircuitPath));
        }

        #endregion

        #region Circuit Properties

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryCircuit), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyUseGlobalCircuitDefinitionName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyUseGlobalCircuitDefinitionDescription), typeof(Resources))]
        [Display(Order = 0)]
        public bool UseGlobalCircuitDefinition
        {
            get { return ViewModel.UseGlobalCircuitDefinition; }
            set
            {
                // CircuitFile is re-announced only when SetPropertyValue returns true, so the grid
                // re-reads whether that row is read-only.
                if (SetPropertyValue(UseGlobalCircuitDefinition, value, v => ViewModel.UseGlobalCircuitDefinition = v))
                {
                    NotifyPropertyChanged(nameof(CircuitFile));
                }
            }
        }

        [Browsable(false)]
        public IList<CircuitData> Circuits { get; private set; }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryCircuit), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyCircuitName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyCircuitDescription), typeof(Resources))]
        [Editor(typeof(CircuitFilePropertyEditor), typeof(ActiproSoftware.Windows.Controls.Grids.PropertyEditors.PropertyEditor))]
        [TypeConverter(typeof(CircuitTypeConverter))]
        [Display(Order = 1)]
        public string CircuitFile
        {
            get { return ViewModel.CircuitFile; }
            set
            {
                SetPropertyValue(CircuitFile, value, v => ViewModel.CircuitFile = v);
                // CircuitPath is announced whatever SetPropertyValue returns, unlike the
                // conditional notification in UseGlobalCircuitDefinition.
                NotifyPropertyChanged(nameof(CircuitPath));
            }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryCircuit), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyCircuitSelectedName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyCircuitSelectedDescription), typeof(Resources))]
        [Editor(typeof(CircuitPathPropertyEditor), typeof(ActiproSoftware.Windows.Controls.Grids.PropertyEditors.PropertyEditor))]
        [Display(Order = 2)]
        public string CircuitPath
        {
            get {
                // A missing view model, missing CircuitData or a file equal to
                // CircuitData.Auto.File all collapse to the same comparison and show the
                // no-circuit text. For example, a null CircuitData becomes Auto.File, matches, and
                // shows that text, while any other file name falls through to the next line.
                if ((ViewModel?.CircuitData?.File ?? CircuitData.Auto.File) == CircuitData.Auto.File)
                    return Resources.DisplayPropertyCircuitNoCircuit;
                return ViewModel?.CircuitData?.File; }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryCircuit), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyCircuitSelectedTimeStamp), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyCircuitSelectedTimeStampDescription), typeof(Resources))]
        [Editor(typeof(CircuitTimeStampPropertyEditor), typeof(ActiproSoftware.Windows.Controls.Grids.PropertyEditors.PropertyEditor))]
        [Display(Order = 3)]
        public string CircuitTimeStamp
        {
            // A missing view model, missing circuit data or missing timestamp gives an empty
            // string. Otherwise the timestamp is formatted with the invariant culture, so the text
            // does not change with the user's locale.
            get { return ViewModel?.CircuitData?.TimeStamp is null ? string.Empty : ViewModel?.CircuitData?.TimeStamp.ToString(CultureInfo.InvariantCulture); }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryCircuit), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyCircuitAngle), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyCircuitAngleDescription), typeof(Resources))]
        [Display(Order = 4)]
        public double CircuitRotationAngle
        {
            get { return ViewModel.CircuitRotationAngle; }
            // The angle is passed to the view model as entered, and no range is enforced in this
            // class.
            set { SetPropertyValue(CircuitRotationAngle, value, v => ViewModel.CircuitRotationAngle = v); }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryCircuit), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertySectorsVisibleName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertySectorsVisibleDescription), typeof(Resources))]
        [Display(Order = 5)]
        public bool SectorsVisible
        {
            get { return ViewModel.SectorsVisible; }
            // The Display Order values 0 to 7 rank the rows within the Circuit category. The Data
            // and General categories number their rows separately.
            set { SetPropertyValue(SectorsVisible, value, v => ViewModel.SectorsVisible = v); }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryCircuit), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertySegmentsVisibleName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertySegmentsVisibleDescription), typeof(Resources))]
        [Display(Order = 6)]
        public bool SegmentsVisible
        {
            get { return ViewModel.SegmentsVisible; }
            set { SetPropertyValue(SegmentsVisible, value, v => ViewModel.SegmentsVisible = v); }
        }

        [LocalizedCategory(nameof(Resources.DisplayPropertyCategoryCircuit), typeof(Resources))]
        [LocalizedDisplayName(nameof(Resources.DisplayPropertyColorBarVisibleName), typeof(Resources))]
        [LocalizedDescription(nameof(Resources.DisplayPropertyColorBarVisibleDescription), typeof(Resources))]
        [Display(Order = 7)]
        public bool ColorBarVisible
        {
            get { return ViewModel.ColorBarVisible; }
            // Like the other plain flags, this only forwards to the view model and triggers no
            // extra notifications.
            set { SetPropertyValue(ColorBarVisible, value, v => ViewModel.ColorBarVisible = v); }
        }

        #endregion
    }
}
