namespace ZenteRix.Plugins.F1Timeline.Interfaces
{
    /// <summary>
    /// The view model of the session details defaults configuration page.
    /// </summary>
    internal interface ISessionDetailsDefaultsViewModel
    {
    }
}
