/*
 * Backs a window that lists constants from one of two sources: the function service's default
 * constants, which can be added, updated and deleted, or the constants of the session picked in a
 * session selector, which are shown read-only. Changing SelectedConstantsType, or changing the
 * selected session while session mode is on, rebuilds Constants through
 * RefreshConstantDefinitions, which also switches CanEditConstants and EnableSessionSelection.
 * Selecting a constant copies its name and value into ConstantName and ConstantValue, and the add
 * and update commands read those two fields back. Window position, size and state are exposed as
 * properties and handed to a layout serializer during construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api;
using ZenteRix.Api.Configuration;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Constants;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Windows;
using ZenteRix.Plugins.FunctionEditor.Interfaces;
using System.Windows;
using System.Windows.Input;
using ZenteRix.Plugins.FunctionEditor.Properties;

namespace ZenteRix.Plugins.FunctionEditor.ViewModels
{
    /// <summary>
    /// View Model handling the constant editor window
    /// </summary>
    internal sealed class ConstantEditorViewModel : ViewModelBase, IConstantEditorViewModel, IWindowLayout
    {
        private readonly IConfigurationService          configurationService;
        private readonly IDialogProvider                dialogProvider;
        private readonly IFunctionService               functionService;
        private readonly IFunctionsFactory              functionsFactory;
        private readonly IWindowLayoutSerializer        windowLayoutSerializer;

        private bool                    canEditConstants;
        private string                  constantName;
        private string                  constantValue;
        private bool                    enableSessionSelection;
        private double                  height;
        private double                  left;
        private IConstantDefinition     selectedConstant;
        private ConstantsTypeViewModel  selectedConstantsType;
        private double                  top;
        private double                  width;
        private WindowState             windowState;

        /// <summary>
        /// The order of steps matters here: Constants and the injected services must be assigned
        /// before SelectedConstantsType is set, because that setter immediately runs
        /// RefreshConstantDefinitions, which fills Constants and reads functionService,
        /// functionsFactory and SessionSelectorViewModel. Default height and width are registered
        /// before InitialiseLayout loads the saved layout.
        /// </summary>
        public ConstantEditorViewModel(IWindowLayoutSerializer windowLayoutSerializer, IConfigurationService configurationService, IFunctionService functionService, IDialogProvider dialogProvider, ISessionSelectorViewModel sessionSelectorViewModel, IFunctionsFactory functionsFactory)
        {
            this.windowLayoutSerializer = windowLayoutSerializer;
            this.configurationService   = configurationService;
            this.functionService        = functionService;
            this.dialogProvider         = dialogProvider;
            this.functionsFactory       = functionsFactory;

            SessionSelectorViewModel                       = sessionSelectorViewModel;
            SessionSelectorViewModel.SelectedSessionChanged += HandleSelectedSessionChanged;

            Constants           = new DeferredNotificationObservableCollection<IConstantDefinition>();
            ConstantsTypes      = new List<ConstantsTypeViewModel> { new ConstantsTypeViewModel(ConstantsType.Default, Resources.ConstantsTypeDefault), new ConstantsTypeViewModel(ConstantsType.Session, Resources.ConstantsTypeSession) };
            // Starts in Default mode, so the window first shows the editable service constants,
            // with CanEditConstants true and EnableSessionSelection false.
            SelectedConstantsType = ConstantsTypes.First();
            SetDefaultValues();
            InitialiseLayout();
            AddNewConstantCommand = new DelegateCommand(AddNewConstant);
            DeleteConstantCommand = new DelegateCommand(DeleteConstant);
            UpdateConstantCommand = new DelegateCommand(UpdateConstant);
        }

        public ICommand AddNewConstantCommand { get; set; }

        /// <summary>
        /// Flag to determine if we can edit constants
        /// </summary>
        public bool CanEditConstants
        {
            get { return canEditConstants; }
            set
            {
                if (canEditConstants == value) return;
                canEditConstants = value;
                NotifyPropertyChanged(nameof(CanEditConstants));
            }
        }

        /// <summary>
        /// Constant name for the new constant being added
        /// </summary>
        public string ConstantName
        {
            get { return constantName; }
            set { SetProperty(ref constantName, value); }
        }

        /// <summary>
        /// Constants
        /// </summary>
        public IDeferredNotificationObservableCollection<IConstantDefinition> Constants { get; }

        /// <summary>
        /// Constant types
        /// </summary>
        public IReadOnlyList<ConstantsTypeViewModel> ConstantsTypes { get; }

        /// <summary>
        /// Constant value for the new constant being added
        /// </summary>
        public string ConstantValue
        {
            get { return constantValue; }
            set { SetProperty(ref constantValue, value); }
        }

        public ICommand DeleteConstantCommand { get; set; }

        public bool EnableSessionSelection
        {
            get { return enableSessionSelection; }
            set
            {
                if (enableSessionSelection == value) return;
                enableSessionSelection = value;
                NotifyPropertyChanged(nameof(EnableSessionSelection));
            }
        }

        public double Height
        {
            get { return height; }
            set
            {
                if (height.Equals(value)) return;
                height = value;

                NotifyPropertyChanged(nameof(Height));
            }
        }

        public double Left
        {
            get { return left; }
            set
            {
                if (left.Equals(value)) return;
                left = value;

                NotifyPropertyChanged(nameof(Left));
            }
        }

        /// <summary>
        /// Selected constant
        /// </summary>
        public IConstantDefinition SelectedConstant
        {
            get { return selectedConstant; }
            set
            {
                SetProperty(ref selectedConstant, value);
                ConstantName = SelectedConstant?.Name ?? string.Empty;
                ConstantValue = SelectedConstant?.Value ?? string.Empty;
            }
        }

        /// <summary>
        /// Selected constants type
        /// </summary>
        public ConstantsTypeViewModel SelectedConstantsType
        {
            get { return selectedConstantsType; }
            set
            {
                // Reassigning the same item does nothing, so the list is not rebuilt without need.
                if (selectedConstantsType == value) return;

                selectedConstantsType = value;
                // The refresh runs before this notification, so CanEditConstants and
                // EnableSessionSelection already hold the new mode's values when listeners hear
                // about the type change.
                RefreshConstantDefinitions();
                NotifyPropertyChanged(nameof(SelectedConstantsType));
            }
        }

        /// <summary>
        /// Session selector view model
        /// </summary>
        public ISessionSelectorViewModel SessionSelectorViewModel { get; }

        public string Title => GetTitle();

        public double Top
        {
            get { return top; }
            set
            {
                if (top.Equals(value)) return;
                top = value;

                NotifyPropertyChanged(nameof(Top));
            }
        }

        public ICommand UpdateConstantCommand { get; set; }

        public double Width
        {
            get { return width; }
            set
            {
                if (width.Equals(value)) return;
                width = value;

                NotifyPropertyChanged(nameof(Width));
            }
        }

        public WindowState WindowState
        {
            get { return windowState; }
            set
            {
                if (windowState == value) return;
                windowState = value;

                NotifyPropertyChanged(nameof(WindowState));
            }
        }

        protected override void OnDisposeManagedResources()
        {
            // The selector view model was injected but is disposed here, so this view model ends
            // its lifetime.
            SessionSelectorViewModel.Dispose();
            base.OnDisposeManagedResources();
        }

        /// <summary>
        /// Validation runs in order (name, then value, then uniqueness) and stops at the first
        /// error dialog. IsNullOrEmpty lets a whitespace-only name or value through. The duplicate
        /// check uses ==, which is case-sensitive, so "Pi" and "pi" can both exist. New constants
        /// are always ConstantType.Default, whichever mode is shown.
        /// </summary>
        private void AddNewConstant()
        {
            if (string.IsNullOrEmpty(ConstantName))
            {
                dialogProvider.ShowErrorMessageBox(Resources.InvalidConstantNameError);
                return;
            }
            if (string.IsNullOrEmpty(ConstantValue))
            {
                dialogProvider.ShowErrorMessageBox(Resources.InvalidConstantValueError);
                return;
            }
            if (functionService.ConstantDefinitions.FirstOrDefault(c => c.Name == ConstantName) != null)
            {
                dialogProvider.ShowErrorMessageBox(Resources.DuplicateConstantNameError);
                return;
            }
            // The value type is decided by parsing. For example, "3.14" or "1,000" becomes Number
            // and "abc" becomes String.
            var valueType = GetConstantValueType(ConstantValue);
            var cd = functionsFactory.CreateConstantDefinition(ConstantName, ConstantType.Default, ConstantValue, valueType);
            functionService.AddConstantDefinition(cd);
            RefreshConstantDefinitions();
        }


        /// <summary>
        /// Classifies a session constant's value: a string is Number only if it parses as a double,
        /// and a double, int or long is Number. A bool is also classed as Number. Any other runtime
        /// type, such as float or decimal, stays String. The flag stops later checks once a match
        /// is found. The result is a ConstantType.Session definition whose value is the object's
        /// ToString text.
        /// </summary>
        private IConstantDefinition AtlasConstantDefinitionFromSessionConstant(IConstant constant)
        {
            var valueType = ConstantValueType.String;
            var valueTypeFound = false;
            if (constant.Value is string str)
            {
                valueType = double.TryParse(str, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var result) ? ConstantValueType.Number : ConstantValueType.String;
                valueTypeFound = true;
            }
            if (!valueTypeFound && constant.Value is double)
            {
                valueType = ConstantValueType.Number;
                valueTypeFound = true;
            }
            if (!valueTypeFound && constant.Value is int)
            {
                valueType = ConstantValueType.Number;
                valueTypeFound = true;
            }
            if (!valueTypeFound && constant.Value is long)
            {
                valueType = ConstantValueType.Number;
                valueTypeFound = true;
            }
            if (!valueTypeFound && (constant.Value is bool))
            {
                valueType = ConstantValueType.Number;
            }
            return functionsFactory.CreateConstantDefinition(constant.Name, ConstantType.Session, constant.Value.ToString(), valueType);
        }

        /// <summary>
        /// Does nothing without a selection. Otherwise it asks for a yes/no confirmation, removes
        /// the constant by name and rebuilds the list. Any answer other than Yes cancels.
        /// </summary>
        private void DeleteConstant()
        {
            if (SelectedConstant is null)
            {
                return;
            }
            const string message = "Are you sure you want to delete constant [{0}]?";
            if (dialogProvider.ShowYesNoMessageBox(string.Format(message, SelectedConstant.Name)) != DialogResult.Yes)
            {
                return;
            }
            functionService.RemoveConstantDefinition(SelectedConstant.Name);
            RefreshConstantDefinitions();
        }

        /// <summary>
        /// Uses the same parse rule as the string case of session constants: NumberStyles.Any with
        /// the invariant culture, so thousands separators, exponents and parentheses are accepted,
        /// as in "1e3" or "(5)".
        /// </summary>
        private static ConstantValueType GetConstantValueType(string constantValue)
        {
            return double.TryParse(constantValue, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out _) ? ConstantValueType.Number : ConstantValueType.String;
        }

        private string GetTitle()
        {
            return Resources.ConstantsWindowTitle;
        }

        /// <summary>
        /// Session changes are ignored in Default mode. Switching to Session mode later reads the
        /// current selection anyway.
        /// </summary>
        private void HandleSelectedSessionChanged(object sender, SelectedSessionChangedEventArgs args)
        {
            if (EnableSessionSelection)
            {
                RefreshConstantDefinitions();
            }
        }

        private void InitialiseLayout()
        {
            windowLayoutSerializer.RegisterWindow(this, Resources.SettingsCategoryConstantEditor);
            windowLayoutSerializer.LoadLayout(this);
        }

        /// <summary>
        /// In Default mode, each service definition is rebuilt through the factory from its fields,
        /// so the displayed items are new definition objects. In Session mode, a missing session
        /// gives an empty list instead of an error. Both Select calls are lazy and are only
        /// enumerated by ClearAndAddRange.
        /// </summary>
        private void RefreshConstantDefinitions()
        {
            IEnumerable<IConstantDefinition> cds;
            switch (SelectedConstantsType.ConstantsType)
            {
                case ConstantsType.Default:
                    cds = functionService.ConstantDefinitions.Select(c => functionsFactory.CreateConstantDefinition(c.Name, c.Type, c.Value, c.ValueType));
                    CanEditConstants = true;
                    EnableSessionSelection = false;
                    break;
                case ConstantsType.Session:
                    cds = SessionSelectorViewModel.SelectedSession?.Constants.Select(AtlasConstantDefinitionFromSessionConstant)?? Enumerable.Empty< IConstantDefinition > ();
                    CanEditConstants = false;
                    EnableSessionSelection = true;
                    break;
                default:
                    throw new InvalidOperationException($"Unknown constants type {SelectedConstantsType}");
            }
            Constants.ClearAndAddRange(cds);
        }

        /// <summary>
        /// Every layout default goes under the constant editor category and its layout subcategory.
        /// </summary>
        private void RegisterDefaultLayoutSetting(string setting, int value)
        {
            configurationService.RegisterDefaultValue(Resources.SettingsCategoryConstantEditor, Resources.SettingsSubCategoryLayout, setting, value);
        }

        private void SetDefaultValues()
        {
            // Default window size is 550 high by 450 wide.
            RegisterDefaultLayoutSetting(Resources.SettingHeight, 550);
            RegisterDefaultLayoutSetting(Resources.SettingWidth, 450);
        }

        /// <summary>
        /// Performs an update as remove-then-add: a new Default definition is built from the edited
        /// name and value, the old one is removed by the selected constant's name, and the new one
        /// is added. The name can therefore be changed, and keeping the same name does not collide.
        /// </summary>
        private void UpdateConstant()
        {
            if (null == SelectedConstant)
            {
                return;
            }
            const string message = "Are you sure you want to update constant [{0}]?";
            if (dialogProvider.ShowYesNoMessageBox(string.Format(message, SelectedConstant.Name)) != DialogResult.Yes)
            {
                return;
            }
            var valueType = GetConstantValueType(ConstantValue);
            var cd = functionsFactory.CreateConstantDefinition(ConstantName, ConstantType.Default, ConstantValue, valueType);
            functionService.RemoveConstantDefinition(SelectedConstant.Name);
            functionService.AddConstantDefinition(cd);
            RefreshConstantDefinitions();
        }
    }
}
