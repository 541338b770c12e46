/*
 * Backs the unit-definition editor: it lists car definitions taken from an attached Ethernet
 * recorder and lets the user add, remove and retype cars. Each edit is forwarded to the recorder
 * by the car's position in Cars, so the two lists must stay in the same order. Setting
 * EthernetRecorder replaces Cars with the recorder's definitions; with no recorder the list is
 * empty and edits stay local. Window position and size are notifying properties handed to the
 * layout serializer, and Save asks the recorder to persist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Plugins.Recorders.EthernetTelemetry.Models;
using ZenteRix.Plugins.Recorders.Interfaces;
using ZenteRix.Plugins.Recorders.Properties;

namespace ZenteRix.Plugins.Recorders.EthernetTelemetry
{
    internal sealed class UnitDefinitionConfigurationViewModel : ViewModelBase, IUnitDefinitionConfigurationViewModel, IWindowLayout
    {
        private const string NewCarBaseName = "Unknown";
        private const string NewCarDefaultIP = "Undefined";
        private const string NewCarDefaultUnit = "Custom Unit";

        private readonly IConfigurationService configurationService;
        private readonly IWindowLayoutSerializer windowLayoutSerializer;

        private bool addingNewCar;
        private IDeferredNotificationObservableCollection<CarDefinition> cars;
        private IEthernetRecorder? ethernetRecorder;
        private double height;
        private double left;
        private CarDefinition? selectedCar;
        private string? selectedSystemType;

        private double top;
        private double width;
        private WindowState windowState;

        public UnitDefinitionConfigurationViewModel(
            IWindowLayoutSerializer windowLayoutSerializer,
            IConfigurationService configurationService)
        {
            this.windowLayoutSerializer = windowLayoutSerializer;
            this.configurationService = configurationService;

            // Default height and width are registered in configuration before InitialiseLayout
            // loads the stored layout.
            SetDefaultValues();
            InitialiseLayout();

            AddNewCarCommand = new DelegateCommand(HandleAddNewCar);
            RemoveCarCommand = new DelegateCommand(HandleRemoveCar);
            CancelSaveUnitDefinitionCommand = new DelegateCommand(HandleCancelSaveUnitDefinition);
            SaveUnitDefinitionCommand = new DelegateCommand(HandleSaveUnitDefinition);
            // Starts empty; assigning EthernetRecorder replaces this collection.
            Cars = new DeferredNotificationObservableCollection<CarDefinition>();
        }

        public bool AddingNewCar
        {
            get => addingNewCar;
            set => SetProperty(ref addingNewCar, value);
        }

        public ICommand AddNewCarCommand { get; set; }

        public ICommand CancelSaveUnitDefinitionCommand { get; set; }

        public IDeferredNotificationObservableCollection<CarDefinition> Cars
        {
            get => cars;
            set => SetProperty(ref cars, value);
        }

        public IEthernetRecorder? EthernetRecorder
        {
            get => ethernetRecorder;
            set
            {
                // Any assignment, null included, rebuilds Cars and refreshes SystemTypes, which
                // are read from the recorder.
                ethernetRecorder = value;
                InitialiseCars();
                NotifyPropertyChanged("Cars");
                NotifyPropertyChanged("SystemTypes");
            }
        }

        public double Height
        {
            get => height;
            set
            {
                if (height.Equals(value)) return;
                height = value;
                NotifyPropertyChanged(nameof(Height));
            }
        }

        public double Left
        {
            get => left;
            set
            {
                if (left.Equals(value)) return;
                left = value;
                NotifyPropertyChanged(nameof(Left));
            }
        }

        public ICommand RemoveCarCommand { get; set; }

        public ICommand SaveUnitDefinitionCommand { get; set; }

        public CarDefinition? SelectedCar
        {
            get => selectedCar;
            set
            {
                SetProperty(ref selectedCar, value);
                if (value != null)
                {
                    // Writing the backing field bypasses the SelectedSystemType setter, so moving
                    // the selection shows the car's system type without rebuilding its units;
                    // choosing a car also ends the adding-new-car state.
                    selectedSystemType = SelectedCar.SystemType;
                    NotifyPropertyChanged(nameof(SelectedSystemType));
                    AddingNewCar = false;
                }
            }
        }

        public string? SelectedSystemType
        {
            get => selectedSystemType;
            set
            {
                var oldValue = selectedSystemType;
                // A real change rebuilds the selected car's units: a combined type such as "A/B"
                // splits into two units typed A and B, each with the placeholder IP "Undefined",
                // and CarUpdated forwards the car to the recorder.
                if (SetProperty(ref selectedSystemType, value))
                {
                    // A change away from null, as when a car is first selected, only stores the
                    // value.
                    if (oldValue == null) return;
                    var systemTypes = SelectedSystemType.Split('/');
                    var carDefinition = SelectedCar == null
                        ? null
                        : cars.FirstOrDefault(c => c.CarName == SelectedCar.CarName);
                    if (carDefinition == null) return;
                    carDefinition.SystemType = value;
                    var units = new List<UnitDefinition>();
                    foreach (var systemType in systemTypes)
                        units.Add(new UnitDefinition
                        {
                            IpAddress = NewCarDefaultIP,
                            SystemType = systemType
                        });
                    carDefinition.Units = units;
                    CarUpdated();
                    NotifyPropertyChanged("Units");
                }
            }
        }

        /// <summary>
        /// Read from the recorder on each access; an empty list without one.
        /// </summary>
        public IReadOnlyList<string> SystemTypes => ethernetRecorder != null
            ? ethernetRecorder.AvailableSystemTypes()
            : new List<string>();

        public string Title => Resources.UnitDefinitionWindowTitle;

        public double Top
        {
            get => top;
            set
            {
                if (top.Equals(value)) return;
                top = value;
                NotifyPropertyChanged(nameof(Top));
            }
        }

        public double Width
        {
            get => width;
            set
            {
                if (width.Equals(value)) return;
                width = value;
                NotifyPropertyChanged(nameof(Width));
            }
        }

        public WindowState WindowState
        {
            get => windowState;
            set
            {
                if (windowState == value) return;
                windowState = value;
                NotifyPropertyChanged(nameof(WindowState));
            }
        }

        public void CarUpdated()
        {
            // Expects SelectedCar to be set. The car's index in Cars is what the recorder uses to
            // find its own copy.
            var carDefinition = Cars.FirstOrDefault(c => c.CarName == SelectedCar.CarName);
            if (carDefinition == null) return;
            var index = Cars.IndexOf(carDefinition);
            ethernetRecorder?.UpdateCarDefinition(index, carDefinition);
        }

        private void HandleAddNewCar()
        {
            // The new car gets a unique name and one "Custom Unit" unit at the placeholder IP.
            Cars.Add(new CarDefinition
            {
                CarName = MakeUniqueNewCarName(),
                SystemType = NewCarDefaultUnit,
                Units = new List<UnitDefinition>
                {
                    new UnitDefinition
                    {
                        IpAddress = NewCarDefaultIP,
                        SystemType = NewCarDefaultUnit,
                    }
                }
            });
            SelectedCar = Cars.Last();
            // This must follow the selection, because the SelectedCar setter clears AddingNewCar.
            AddingNewCar = true;
            // The recorder receives the same object, appended last, keeping both lists aligned.
            ethernetRecorder?.AddCarDefinition(SelectedCar);
            NotifyPropertyChanged("Cars");
        }

        private void HandleCancelSaveUnitDefinition()
        {
            // Edits already forwarded to the recorder are not rolled back here.
            Dispose(true);
        }

        private void HandleRemoveCar()
        {
            if (SelectedCar == null) return;
            var carDefinition = Cars.FirstOrDefault(c => c.CarName == SelectedCar.CarName);
            if (carDefinition == null) return;
            // The index is taken before the car leaves Cars, since IndexOf cannot find it
            // afterwards.
            var index = Cars.IndexOf(carDefinition);
            ethernetRecorder?.RemoveCarDefinition(index);
            Cars.Remove(carDefinition);
            // Selection falls to the first remaining car, or null when none are left.
            SelectedCar = Cars.FirstOrDefault();
            NotifyPropertyChanged("Cars");
            NotifyPropertyChanged(nameof(SelectedCar));
            AddingNewCar = false;
        }

        private void HandleSaveUnitDefinition()
        {
            // Without a recorder, Save does nothing.
            ethernetRecorder?.SaveCarDefinitions();
        }

        private void InitialiseCars()
        {
            IReadOnlyList<CarDefinition> presentCarDefinitions = ethernetRecorder != null
                ? ethernetRecorder.CarDefinitions()
                : new List<CarDefinition>();
            // The collection keeps the recorder's order, which the index-based calls rely on.
            Cars = new DeferredNotificationObservableCollection<CarDefinition>
            (
                presentCarDefinitions
            );
        }

        private void InitialiseLayout()
        {
            windowLayoutSerializer.RegisterWindow(this, Resources.SettingsUnitDefinitionEditor);
            windowLayoutSerializer.LoadLayout(this);
        }

        /// <summary>
        /// Returns "Unknown" if unused, otherwise the first free "Unknown N" from 2 upward: with
        /// "Unknown" and "Unknown 3" taken, the result is "Unknown 2".
        /// </summary>
        private string MakeUniqueNewCarName()
        {
            var uniqueName = NewCarBaseName;
            if (Cars.Any(car => car.CarName == uniqueName))
            {
                var suffix = 2;
                do { uniqueName = $"{NewCarBaseName} {suffix++}"; } while (Cars.Any(car => car.CarName == uniqueName));
            }

            return uniqueName;
        }

        private void RegisterDefaultLayoutSetting(string setting, int value)
        {
            configurationService.RegisterDefaultValue(
                Resources.SettingsUnitDefinitionEditor,
                Resources.SettingsSubCategoryLayout,
                setting,
                value
            );
        }

        private void SetDefaultValues()
        {
            RegisterDefaultLayoutSetting(Resources.UnitDefinitionWindowSettingHeight, 350);
            RegisterDefaultLayoutSetting(Resources.UnitDefinitionWindowSettingWidth, 320);
        }
    }
}
