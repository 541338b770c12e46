/*
 * Shows a composite session controller's identifier, with a localized no-sessions text in place of
 * a null or empty identifier. Adding or removing a session raises a change notification for
 * Identifier, so bound views read it again from the controller. Handlers are attached in the
 * constructor and detached on managed disposal.
 */
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.FunctionEditor.Properties;

namespace ZenteRix.Plugins.FunctionEditor.ViewModels
{
    internal class CompositeSessionViewModel : ViewModelBase, ICompositeSessionViewModel
    {
        public CompositeSessionViewModel(ICompositeSessionController controller)
        {
            this.Controller = controller;
            this.Controller.SessionAdded += this.HandleSessionAdded;
            this.Controller.SessionRemoved += this.HandleSessionRemoved;
        }

        public ICompositeSessionController Controller { get; }

        public string Identifier
        {
            get
            {
                string id = this.Controller.Identifier;
                if (string.IsNullOrEmpty(id))
                {
                    return Resources.NoSessions;
                }
                return id;
            }
        }

        protected override void OnDisposeManagedResources()
        {
            this.Controller.SessionAdded -= this.HandleSessionAdded;
            this.Controller.SessionRemoved -= this.HandleSessionRemoved;
            base.OnDisposeManagedResources();
        }

        private void HandleSessionAdded(object sender, SessionAddedEventArgs args)
        {
            // The property name is passed as a literal string, which must match Identifier exactly
            // for bindings to refresh.
            NotifyPropertyChanged("Identifier");
        }

        private void HandleSessionRemoved(object sender, SessionRemovedEventArgs args)
        {
            NotifyPropertyChanged("Identifier");
        }
    }
}
