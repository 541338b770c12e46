/*
 * Grid font and row colour settings; colours are held as strings.
 */
namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Models
{
	internal interface IDashboardDisplay
	{
		string AlternateRowColor { get; set; }

		string FontName { get; set; }

		int FontSize { get; set; }

		string RowColor { get; set; }

		string SelectedRowColor { get; set; }
	}
}
