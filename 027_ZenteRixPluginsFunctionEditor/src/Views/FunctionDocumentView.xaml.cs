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
        /// The visibility handler is attached before InitializeComponent and sets IsActive only
        /// once DataContextChanged has set the model.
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
                    // The new model takes the view's current visibility as its active state.
                    this.model.IsActive = this.IsVisible;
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
            if (this.model != null)
            {
                this.IsActive = this.IsVisible;
            }
        }
    }
}
