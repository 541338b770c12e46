/*
 * Holds two integer-to-integer dictionaries, created empty in the constructor and never
 * reassigned.
 */
namespace ZenteRix.Plugins.GroupedBrowser.Models
{
	internal sealed class SearchResult
	{
		public SearchResult()
		{
			Primary = new();
			Secondary = new();
		}
		public Dictionary<int, int> Primary { get; }
		public Dictionary<int, int> Secondary { get; }
	}
}
