namespace ZenteRix.Api.Presentation.Views
{
    /// <summary>
    /// An initialiser that registers views with the view registry.
    /// </summary>
    public interface IViewRegistrationInitialiser
    {
    }
}
