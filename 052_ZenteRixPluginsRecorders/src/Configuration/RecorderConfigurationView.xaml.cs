/*
 * Hosts the recorder property grid and routes the button clicks of its log file folder and live
 * data feed editors to a show-property-dialog command supplied by the view model. The dependency
 * property is bound one way to the data context's command of the same name. Both editors share one
 * wrapper command that reads the bound command on each click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using ActiproSoftware.Windows.Controls.Grids.PropertyData;
using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;

using ZenteRix.Api.Presentation.Commands;

namespace ZenteRix.Plugins.Recorders.Configuration
{
    internal partial class RecorderConfigurationView : UserControl
    {
        public static readonly DependencyProperty ShowPropertyDialogCommandProperty = DependencyProperty.Register(
            nameof(ShowPropertyDialogCommand), typeof(ICommand), typeof(RecorderConfigurationView),
            new PropertyMetadata(default(ICommand)));

        public RecorderConfigurationView()
        {
            // Must run first, because the named editors used below exist only after the XAML is
            // loaded.
            this.InitializeComponent();
            this.BindShowPropertyDialogCommand();
            this.InitializeDialogEditorButtonCommands();
        }

        public ICommand ShowPropertyDialogCommand
        {
            get { return (ICommand)this.GetValue(ShowPropertyDialogCommandProperty); }
            set { this.SetValue(ShowPropertyDialogCommandProperty, value); }
        }

        private void BindShowPropertyDialogCommand()
        {
            // No source is given, so the path resolves against the DataContext and follows it when
            // the context changes.
            var showPropertyDialogBinding = new Binding(nameof(ShowPropertyDialogCommand))
            {
                Mode = BindingMode.OneWay,
            };
            this.SetBinding(ShowPropertyDialogCommandProperty, showPropertyDialogBinding);
        }

        private void InitializeDialogEditorButtonCommands()
        {
            // Use the property dialog for the ExtendedStringPropertyEditors for LogFileFolder and LiveDataFeed
            var showPropertyDialogCommand = new DelegateCommand<object>(
                parameter =>
                {
                    // Other parameter types are ignored. The bound command is read at click time,
                    // so a later binding update is picked up.
                    if (parameter is IPropertyModel)
                    {
                        this.ShowPropertyDialogCommand.Execute(parameter);
                    }
                });

            this.LogFileFolderPropertyEditor.ButtonCommand = showPropertyDialogCommand;
            this.LiveDataFeedPropertyEditor.ButtonCommand = showPropertyDialogCommand;
        }
    }
}
