namespace ZenteRix.Api.Plugins
{
    /// <summary>
    /// A plug-in that opens a tool window.
    /// </summary>
    public interface IAtlasToolPlugin : IAtlasPlugin
    {
        void Show();
    }
}
