namespace ZenteRix.Api.Initialisation
{
    /// <summary>
    /// Told when start-up begins (after the container is built) and when it is complete.
    /// </summary>
    public interface IStartupProgressInitialiser
    {
        void OnStartupBegin();

        void OnStartupComplete();
    }
}
