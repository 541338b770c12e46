namespace ZenteRix.Plugins.Recorders.Interfaces
{
    /// <summary>
    /// The configuration page view of the SQL Race listener address and port.
    /// </summary>
    public interface ISqlRaceListenerConfigurationView : Api.Presentation.Views.IView
    {
    }
}
