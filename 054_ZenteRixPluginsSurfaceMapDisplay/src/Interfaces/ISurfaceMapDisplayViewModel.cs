/*
 * Declares the settings a surface map display view model exposes as plain properties, many of
 * which match the appearance arguments that ISurfaceMapScene.Initialize accepts. It also exposes
 * the display set provider and the map definition string.
 */
namespace ZenteRix.Plugins.SurfaceMapDisplay.Interfaces
{
    using System.Windows.Media;
    using ZenteRix.Api.Presentation.ViewModels;
    using ZenteRix.Plugins.DisplaySetHelper.DisplaySets;
    using ZenteRix.Plugins.SurfaceMapDisplay.Enums;
    using ZenteRix.Plugins.DisplaySetHelper.Interfaces;

    internal interface ISurfaceMapDisplayViewModel : IDisplayViewModel
    {
	    /// <summary>
	    /// The only member without a setter; every other setting can be changed through the
	    /// interface.
	    /// </summary>
	    IDisplaySetProvider DisplaySetProvider { get; }
		int AxisFontSize { get; set; }
		int LabelFontSize { get; set; }
		AxisLabels AxisLabels { get; set; }
		Color BorderColor { get; set; }
		int BorderWidth { get; set; }
		Color TextColor { get; set; }
		bool RefreshPerLap { get; set; }
		double FixedFrequencyHertz { get; set; }
		int FixedSampleCount { get; set; }
		bool ShowBackgroundBands { get; set; }
		bool ShowMajorGridlines { get; set; }
		bool ShowMinorGridlines { get; set; }
		bool ShowMajorTicks { get; set; }
		bool ShowMinorTicks { get; set; }
		bool ShowXyzGizmo { get; set; }
		bool ShowDataPointTooltips { get; set; }
		bool ShowMapPointTooltips { get; set; }
		int DataPointSize { get; set; }
		int CursorPointSize { get; set; }
		Color CursorPointColor { get; set; }
		/// <summary>
		/// ColorMap and ColoringMode are kept separate, just as the scene's Initialize takes them
		/// as its separate colorMap and coloringMode arguments.
		/// </summary>
		bool ColorMap { get; set; }
		ColoringMode ColoringMode { get; set; }
		Color MapColor { get; set; }
		double MapOpacity { get; set; }
		double MapWireframeWidth { get; set; }
		bool ShowMap { get; set; }
		string MapDefinition { get; set; }
		DataPointMode DataPointMode { get; set; }
    }
}
