/*
 * A named page and the parameters it shows.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Models
{
	using System.Collections.Generic;

	internal interface IDashboardPage
	{
		string Name { get; set; }

		IEnumerable<IDashboardParameter> Parameters { get; set; }
	}
}
