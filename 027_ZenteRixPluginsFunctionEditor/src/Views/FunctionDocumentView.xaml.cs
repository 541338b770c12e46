using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using ZenteRix.Plugins.FunctionEditor.Interfaces;

namespace ZenteRix.Plugins.FunctionEditor.Views
{
    [ExcludeFromCodeCoverage]
    internal partial class FunctionDocumentView : UserControl, IFunctionDocumentView
    {
        private IFunctionDocumentViewModel model;

        /// <summary>
        /// The visibility handler is attached before InitializeComponent and reads IsActive, which
        /// needs the model set by DataContextChanged.
        /// </summary>
        public FunctionDocumentView()
        {
            this.IsVisibleChanged += this.HandleIsVisibleChanged;

            this.InitializeComponent();

            this.SubscribeToEvents();
        }

        private void SubscribeToEvents()
        {
            // On every DataContext change, hand the new model this view's SyntaxEditor and the
            // current active state.
            this.DataContextChanged += delegate(object sender, DependencyPropertyChangedEventArgs args)
            {
                this.model = args.NewValue as IFunctionDocumentViewModel;
                if (this.model != null)
                {
                    this.model.Editor = this.SyntaxEditor;
                    // The getter reads the model it is assigning to, so this only re-sets the
                    // model's own value.
                    this.model.IsActive = this.IsActive;
                }
            };
        }

        public bool IsActive
        {
            // Both accessors go through the model and fail if no view model is bound yet.
            get { return this.model.IsActive; }
            set { this.model.IsActive = value; }
        }

        private void HandleIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The document counts as active exactly while it is visible.
            this.IsActive = this.IsVisible;
        }
    }
}
