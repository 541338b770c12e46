namespace ZenteRix.Plugins.PCUDash.Interfaces
{
    /// <summary>
    /// Creates a new simulator instance on every call; each one must be disposed by the caller.
    /// </summary>
    public interface IPcuDashSimulatorFactory
    {
        /// <summary>
        /// Instantiate the Sim Controller Interface
        /// </summary>
        /// <returns>Sim Controller Interface</returns>
        IPcuDashSimulator Create();
    }
}
