using ActiproSoftware.Windows.Controls;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.FunctionEditor.Interfaces;

namespace ZenteRix.Plugins.FunctionEditor.ViewModels
{
    /// <summary>
    /// This is the base class for a tool window in the function editor
    /// </summary>
    internal abstract class FunctionEditorToolWindowViewModel : ViewModelBase, IFunctionEditorToolWindowViewModel
    {
        #region Private Fields

        /// <summary>
        /// Backing state for the docking layout, read when the tool window is created.
        /// </summary>
        private Side defaultDock;
        private string dockGroup;
        private bool isInitiallyAutoHidden;
        private string identity;
        private string title;
        private bool attach;

        #endregion

        #region IFunctionEditorToolWindow Properties

        /// <summary>
        /// This property tells the default set location for the tool window to be displayed.
        /// </summary>
        public Side DefaultDock
        {
            get
            {
                return this.defaultDock;
            }
            set
            {
                // Each setter except Title skips notification when the value has not changed.
                if (this.defaultDock != value)
                {
                    this.defaultDock = value;
                    NotifyPropertyChanged("DefaultDock");
                }
            }
        }

        /// <summary>
        /// This property tells the window group that this the tool window will be added to.
        /// </summary>
        public string DockGroup
        {
            get
            {
                return this.dockGroup;
            }
            set
            {
                if (this.dockGroup != value)
                {
                    this.dockGroup = value;
                    NotifyPropertyChanged("DockGroup");
                }
            }
        }
        /// <summary>
        /// This property tells whether the tool window will be initially auto hidden when first displayed.
        /// An auto hidden window remains hidden until reopened
        /// </summary>
        public bool IsInitiallyAutoHidden
        {
            get
            {
                return this.isInitiallyAutoHidden;
            }
            set
            {
                if (this.isInitiallyAutoHidden != value)
                {
                    this.isInitiallyAutoHidden = value;
                    NotifyPropertyChanged("IsInitiallyAutoHidden");
                }
            }
        }


        /// <summary>
        /// Implements <see cref="IFunctionEditorToolWindowViewModel.Attach"/> property.
        /// </summary>
        public bool Attach
        {
            get
            {
                return attach;
            }
            set
            {
                // Attach raises PropertyChanged only on a real change, so bindings that react to
                // attaching are not triggered again by repeated writes of the same value.
                if (attach != value)
                {
                    attach = value;
                    NotifyPropertyChanged("Attach");
                }
            }
        }


        /// <summary>
        /// This property tells the unique identifier for a tool window 
        /// </summary>
        public string Identity
        {
            get
            {
                return this.identity;
            }
            set
            {
                if (this.identity != value)
                {
                    this.identity = value;
                    NotifyPropertyChanged("Identity");
                }
            }
        }

        /// <summary>
        /// This property provides the title to display at the top of the tool window
        /// </summary>
        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                // Unlike the other properties, Title notifies on every assignment, even when the
                // value is the same.
                this.title = value;
                NotifyPropertyChanged("Title");
            }
        }

        #endregion
    }
}
