namespace ZenteRix.Api.Plugins
{
    /// <summary>
    /// A plug-in that brings a recorder type.
    /// </summary>
    public interface IAtlasRecorderPlugin : IAtlasPlugin
    {
    }
}
