namespace ZenteRix.Api.Presentation.Displays
{
    /// <summary>
    /// The display types that plug-ins register, by name.
    /// </summary>
    public interface IDisplayRegistry
    {
        void Register<TView, TViewModel>(string displayType);

        IDisplayRegistration GetRegistration(string displayType);
    }
}
