namespace ZenteRix.Plugins.GroupedBrowser.Interfaces
{
	/// <summary>
	/// The grouped browser control: a group tree beside the filtered items of the selected group.
	/// </summary>
	public interface IGroupedBrowserView
	{
	}
}
