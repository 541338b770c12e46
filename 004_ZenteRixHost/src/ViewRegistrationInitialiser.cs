using ZenteRix.Api;
using ZenteRix.Api.Initialisation;
using ZenteRix.Api.Presentation.Initialisation;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Host.Interfaces.Presentation;

namespace ZenteRix.Host
{
    /// <summary>
    /// Registers the about box so the view factory can create it, under its resource name, with its view model.
    /// High priority lets it run before views that may be requested early.
    /// </summary>
    internal sealed class ViewRegistrationInitialiser : IViewRegistrationInitialiser, IInitialise
    {
        private readonly IViewRegistry viewRegistry;

        public ViewRegistrationInitialiser(IViewRegistry viewRegistry)
        {
            this.viewRegistry = viewRegistry;
        }

        #region IInitialise Members

        public Priority InitialisationPriority
        {
            get { return Priority.High; }
        }

        public string InitialisationText
        {
            get { return Properties.Resources.ViewRegistrationInitialiserText; }
        }

        public InitialisationResult Initialise()
        {
            // The name is the lookup key; it must match the name callers pass to the view factory.
            viewRegistry.RegisterView(Properties.Resources.AboutWindow, typeof(IAboutWindow), typeof(IAboutWindowViewModel));

            return InitialisationResult.Success;
        }

        #endregion
    }
}
