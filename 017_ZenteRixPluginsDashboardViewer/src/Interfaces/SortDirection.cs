/*
 * Sort order with two values.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces
{
	internal enum SortDirection
	{
		Ascending,
		Descending
	}
}
