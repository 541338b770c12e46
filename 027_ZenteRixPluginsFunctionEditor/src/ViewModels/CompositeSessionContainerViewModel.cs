/*
 * Shows a session container controller's display name and raises a DisplayName change notification
 * whenever the controller reports an alias or set-number change. The name is read live from the
 * controller rather than stored, so these notifications are the only way bound views learn it
 * changed. Handlers are attached in the constructor and detached on disposal.
 */
using ZenteRix.Api;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Plugins.FunctionEditor.ViewModels
{
    internal class CompositeSessionContainerViewModel : ViewModelBase, ICompositeSessionContainerViewModel
    {
        public CompositeSessionContainerViewModel(ICompositeSessionContainerController controller)
        {
            this.Controller = controller;
            this.Controller.AliasChanged += this.OnControllerAliasChanged;
            this.Controller.SetNumberChanged += this.OnControllerSetNumberChanged;
        }

        public ICompositeSessionContainerController Controller { get; }

        public string DisplayName
        {
            get { return this.Controller.DisplayName; }
        }

        protected override void OnDisposeUnmanagedResources()
        {
            // Detaches the handlers attached in the constructor, so the controller no longer holds
            // a reference to this view model.
            this.Controller.AliasChanged -= this.OnControllerAliasChanged;
            this.Controller.SetNumberChanged -= this.OnControllerSetNumberChanged;
        }

        private void OnControllerAliasChanged(object sender, ValueChangedEventArgs<string> args)
        {
            NotifyPropertyChanged(nameof(DisplayName));
        }

        private void OnControllerSetNumberChanged(object sender, ValueChangedEventArgs<int> args)
        {
            NotifyPropertyChanged(nameof(DisplayName));
        }
    }
}
