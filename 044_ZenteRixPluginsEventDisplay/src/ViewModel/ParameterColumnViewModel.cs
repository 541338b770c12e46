/*
 * Describes one data grid column that shows a parameter set's value for each event row. The
 * constructor takes the header and identifier from the parameter set and binds the column to its
 * primary parameter through a binding path built from that parameter's instance identifier. Update
 * later rebinds the column to another parameter controller or clears the binding. Width changes
 * are passed on to listeners through WidthChanged.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Plugins.EventDisplay.ViewModel
{
    public class ParameterColumnViewModel : ViewModelBase
    {
        /// <summary>
        /// Raised from the Width setter only when SetProperty reports that the width changed. The
        /// args carry this column, so one handler can serve many columns.
        /// </summary>
        public event EventHandler<ParameterColumnWidthChangedEventArgs> WidthChanged;

        private int displayIndex;
        private string header;
        private Guid identifer;
        private bool isVisible;
        private string name;
        private Guid primaryParameterIdentifier;
        private DataGridLength width;

        public ParameterColumnViewModel(IParameterSetController parameterSetController,
                                        DataGridLength width)
        {
            Identifier = parameterSetController.InstanceIdentifier;
            Header = parameterSetController.DisplayName;

            // When the parameter set has no primary parameter, Binding, Width,
            // PrimaryParameterIdentifier and ParameterController all keep their defaults, so
            // ParameterController stays null.
            string bindingString = string.Empty;
            if (parameterSetController.Primary != null)
            {
                bindingString = Constants.ParameterColumnViewModelBindingString(parameterSetController.Primary.InstanceIdentifier);
                PrimaryParameterIdentifier = parameterSetController.Primary.InstanceIdentifier;
                ParameterController = parameterSetController.Primary;
                // No handler can be attached yet at this point, so this assignment raises
                // WidthChanged for nobody.
                Width = width;

                // In WPF, TargetNullValue applies to a null source value and FallbackValue applies
                // when the path cannot be resolved. With both set to an empty string, the cell
                // shows blank in either case.
                Binding
                    = new Binding(bindingString)
                    {
                        TargetNullValue = string.Empty,
                        FallbackValue = string.Empty
                    };
            }
        }

        public Binding Binding { get; set; }

        public int DisplayIndex
        {
            get => displayIndex;
            set => SetProperty(ref displayIndex, value, nameof(DisplayIndex));
        }

        public string Header
        {
            get => header;
            set => SetProperty(ref header, value, nameof(Header));
        }

        public Guid Identifier
        {
            get => identifer;
            set => SetProperty(ref identifer, value, nameof(Identifier));
        }

        /// <summary>
        /// Both flags are constant, so these columns can never be edited and can always be sorted.
        /// </summary>
        public bool IsReadOnly => true;
        public bool IsSortable => true;

        public bool IsVisible
        {
            get => isVisible;
            set => SetProperty(ref isVisible, value, nameof(IsVisible));
        }

        public string Name
        {
            get => name;
            set => SetProperty(ref name, value, nameof(Name));
        }

        public IParameterController ParameterController { get; private set; }

        public Guid PrimaryParameterIdentifier
        {
            get => primaryParameterIdentifier;
            set => SetProperty(ref primaryParameterIdentifier, value, nameof(PrimaryParameterIdentifier));
        }

        public DataGridLength Width
        {
            get => width;
            set
            {
                if (SetProperty(ref width, value, nameof(Width)))
                {
                    WidthChanged?.Invoke(this, new ParameterColumnWidthChangedEventArgs(this));
                }
            }
        }

        /// <summary>
        /// A null controller clears only Binding. ParameterController and
        /// PrimaryParameterIdentifier keep their earlier values.
        /// </summary>
        public void Update(IParameterController parameterController)
        {
            if (parameterController == null)
            {
                Binding = null;
                return;
            }

            // A new Binding object is built instead of changing the path on the old one. A WPF
            // Binding cannot be changed once it is in use.
            Binding
                = new Binding(Constants.ParameterColumnViewModelBindingString(parameterController.InstanceIdentifier))
                {
                    TargetNullValue = string.Empty,
                    FallbackValue = string.Empty
                };

            ParameterController = parameterController;
            PrimaryParameterIdentifier = parameterController.InstanceIdentifier;
        }
    }

    public sealed class ParameterColumnWidthChangedEventArgs : EventArgs
    {
        public ParameterColumnWidthChangedEventArgs(ParameterColumnViewModel column)
        {
            Column = column;
        }

        public ParameterColumnViewModel Column { get; private set; }
    }
}
