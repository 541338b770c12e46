namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// The view model of the SQL Race database settings shown in a recorder's editor.
    /// </summary>
    public interface ISqlRaceConfigurationViewModel
    {
    }
}
