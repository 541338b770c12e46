/*
 * Basic browsable entry exposing a description, an identifier and a name.
 */
namespace ZenteRix.Plugins.GroupedBrowser.Interfaces
{
	public interface IBrowserGroupItem
	{
		string Description { get; }
		string Identifier { get; }
		string Name { get; }
	}
}
