namespace ZenteRix.Api.Initialisation
{
    /// <summary>
    /// When an initialiser runs at start-up: higher priorities run first.
    /// </summary>
    public enum Priority
    {
        Low,
        Normal,
        Midway,
        High,
        VeryHigh
    }
}
