namespace PRIDETIX.SqlRace.Common.Adapters
{
	/// <summary>
	/// Wraps assembly metadata lookups so they can be replaced outside a running host.
	/// </summary>
	internal interface IAssemblyInfoProvider
    {
        string GetCopyright();
        string GetEntryAssemblyLocation();
        string GetExecutingAssemblyLocation();
        string GetProductName();
        string GetVersion();
    }
}
