namespace ZenteRix.Api.Services
{
    /// <summary>
    /// How many instances of an exported service are made.
    /// </summary>
    public enum ServiceType
    {
        Singleton
    }
}
