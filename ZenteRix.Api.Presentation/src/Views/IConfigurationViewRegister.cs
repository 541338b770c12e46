namespace ZenteRix.Api.Presentation.Views
{
    /// <summary>
    /// The plug-ins' pages of the program's configuration dialog.
    /// </summary>
    public interface IConfigurationViewRegister
    {
        void RegisterPlugin<TView, TViewModel>(string description);
    }
}
