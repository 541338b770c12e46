namespace ZenteRix.Api.Initialisation
{
    /// <summary>
    /// Work done once at start-up, after the plug-ins have initialised, in order of priority.
    /// </summary>
    public interface IInitialise
    {
        Priority InitialisationPriority { get; }

        string InitialisationText { get; }

        InitialisationResult Initialise();
    }
}
