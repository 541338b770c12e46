/*
 * Adapts one composite session controller, or none, into a display item with a name, key,
 * identifiers and slot colour. A null controller gives an "all sessions" item with a transparent
 * colour and empty key and identifiers. A controller with a session list subscribes to colour
 * changes, so SlotColor follows the controller until disposal removes the handler.
 */
using System.Linq;
using System.Windows.Media;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Plugins.ParameterBrowser.Interfaces;
using ZenteRix.Plugins.ParameterBrowser.Properties;
using SELNEVO.Core;

namespace ZenteRix.Plugins.ParameterBrowser.ViewModels
{
    [System.Diagnostics.DebuggerDisplay("Session: {Name} ({InstanceIdentifier})")]
    internal sealed class CompositeSessionControllerViewModel : ParameterBrowserViewModelBase, ICompositeSessionControllerViewModel
    {
        private readonly ICompositeSessionController compositeSessionController;

        public CompositeSessionControllerViewModel(ICompositeSessionController compositeSessionController)
        {
            this.compositeSessionController = compositeSessionController;
            // Null stands for the entry covering all sessions, not a missing value.
            if (compositeSessionController is null)
            {
                Name = Resources.AllSessionsText;
                SlotColor = AtlasColors.Transparent.ToMediaColor();
                Key = CompositeSessionKey.Empty;
                SessionIdentifier = string.Empty;
            }
            else if (compositeSessionController.SessionControllers is not null)
            {
                // Subscription happens only in this branch; a controller whose SessionControllers
                // is null leaves Name, Key and SessionIdentifier null and SlotColor at its
                // default.
                this.compositeSessionController.ColorPropertyChanged += HandleColorPropertyChanged;
                var firstSessionController = compositeSessionController.SessionControllers.FirstOrDefault();
                // An empty session list falls back to the unknown text, e.g. zero controllers
                // gives UnknownText.
                Name = firstSessionController is not null ? firstSessionController.Name : Resources.UnknownText;
                SlotColor = this.compositeSessionController.Color.ToMediaColor();
                Key = this.compositeSessionController.Key;
                SessionIdentifier = this.compositeSessionController.Identifier;
            }

            // Assigned outside the branches so it is set in every case, including a null session
            // list.
            InstanceIdentifier = compositeSessionController is not null ? compositeSessionController.InstanceIdentifier : CompositeSessionIdentifier.Empty;
        }

        private System.Windows.Media.Color slotColor;

        public CompositeSessionIdentifier InstanceIdentifier { get; }

        public SELNEVO.Core.CompositeSessionKey Key { get; }

        public string Name { get; }

        public string SessionIdentifier { get; }

        public System.Windows.Media.Color SlotColor
        {
            get => slotColor; private set => SetProperty(ref slotColor, value);
        }

        protected override void OnDisposeManagedResources()
        {
            // The null check matches the all-sessions case, which never subscribed.
            if (this.compositeSessionController is not null)
            {
                this.compositeSessionController.ColorPropertyChanged -= HandleColorPropertyChanged;
            }
        }
        private void HandleColorPropertyChanged(object sender, ColorChangedEventArgs e)
        {
            // Each colour event replaces SlotColor with the converted event colour.
            SlotColor = e.Color.ToMediaColor();
        }
    }
}
