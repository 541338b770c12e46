using System.Windows;
using ZenteRix.Api.Presentation.Displays;
using ZenteRix.Plugins.BlockBarDisplay.Interfaces;
using ZenteRix.Plugins.BlockBarDisplay.ViewModels;
using ZenteRix.Platform.Presentation.Wpf.WindowsForms;

namespace ZenteRix.Plugins.BlockBarDisplay.Views
{
    /// <summary>
    ///     Interaction logic for BlockBarDisplayView.xaml
    /// </summary>
    internal partial class BlockBarDisplayView : IBlockBarDisplayView
    {
        /// <summary>
        /// The bar control is created here and handed to the view model when the data context is
        /// set.
        /// </summary>
        internal readonly BlockBarControl BarControl;
        private BlockBarDisplayViewModel viewModel;

        public BlockBarDisplayView()
        {
            InitializeComponent();

            // Set the hosted Windows Forms control so it tracks interop focus
            ActiproSoftware.Windows.Controls.Docking.InteropFocusTracking.SetIsEnabled(WindowsFormsHostElement, true);
            
            // Create the control
            BarControl = new BlockBarControl();
            BarControl.MouseDown += HandleBlockBarControlMouseDown;
            BarControl.ParametersDropped += HandleBlockBarControlParametersDropped;

            // Host the control
            WindowsFormsHostElement.Child = BarControl;

            // Check for data context changed so we can obtain the view model
            DataContextChanged += HandleBlockBarDisplayViewDataContextChanged;
        }

        public string Title { get; set; }

        /// <summary>
        /// The view model receives the control, then RefreshDisplayData redraws it at once, so a
        /// view whose data context is replaced shows the new view model's state.
        /// </summary>
        private void HandleBlockBarDisplayViewDataContextChanged(object sender,
            DependencyPropertyChangedEventArgs e)
        {
            // Is this a BlockBarDisplayViewModel?
            if (e.NewValue is BlockBarDisplayViewModel)
            {
                // Store the new view model
                viewModel = e.NewValue as BlockBarDisplayViewModel;
                if (viewModel != null)
                {
                    // Set the control to the view model
                    viewModel.BarControl = BarControl;

                    // Refresh region items in control
                    viewModel.RefreshDisplayData();
                }
            }
        }

        private void HandleBlockBarControlMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (viewModel == null)
            {
                return;
            }

            // A left double click opens the parameter properties, and the method then returns so
            // it does not go on to the right-click check.
            if (e.Button == System.Windows.Forms.MouseButtons.Left && e.Clicks == 2)
            {
                viewModel.ShowParameterProperties();
                return;
            }

            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // The menu items are rebuilt on every right click so they reflect the current
                // state.
                viewModel.InitialiseContextMenu();
                WindowsFormsHostElement.ContextMenu.ItemsSource = viewModel.ContextMenuItems;
                WindowsFormsHostElement.ContextMenu.IsOpen = true;
            }
        }

        private void HandleBlockBarControlParametersDropped(object sender, DraggedParametersEventArgs e)
        {
            if (viewModel == null)
            {
                return;
            }

            viewModel.UpdateParametersFromDropEvent(e.ParameterSetModels);
        }
    }
}
