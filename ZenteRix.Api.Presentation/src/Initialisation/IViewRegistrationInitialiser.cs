namespace ZenteRix.Api.Presentation.Initialisation
{
    /// <summary>
    /// An initialiser that registers views with the view registry.
    /// </summary>
    public interface IViewRegistrationInitialiser
    {
    }
}
