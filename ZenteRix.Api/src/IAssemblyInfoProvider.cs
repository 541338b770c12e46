namespace ZenteRix.Api
{
    /// <summary>
    /// Facts about the program read from its assemblies.
    /// </summary>
    public interface IAssemblyInfoProvider
    {
        string GetCopyright();

        string GetProductName();

        string GetWebsite();

        string GetVersion();

        string GetEntryAssemblyLocation();

        string GetExecutingAssemblyLocation();
    }
}
