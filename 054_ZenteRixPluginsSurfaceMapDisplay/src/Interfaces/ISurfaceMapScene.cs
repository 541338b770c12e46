/*
 * Contract for the 3D scene that draws the map surface and the data sets over it, built on
 * SciChart 3D types. Initialize passes every appearance setting in one call. MapData supplies the
 * grid loaded from a map file. Display sets are added as objects and then removed, refreshed,
 * queried and updated by an instance Guid.
 */
namespace ZenteRix.Plugins.SurfaceMapDisplay.Interfaces
{
	using System;
	using System.Windows.Media;
	using ZenteRix.Api;
	using ZenteRix.Api.Data.Sessions;
	using ZenteRix.Plugins.DisplaySetHelper.DisplaySets;
	using ZenteRix.Plugins.SurfaceMapDisplay.Enums;
    using ZenteRix.Plugins.SurfaceMapDisplay.Helpers;
	using ZenteRix.Plugins.DisplaySetHelper.Interfaces;
	using SciChart.Charting3D.RenderableSeries;
	using SciChart.Data.Model;

	internal interface ISurfaceMapScene : IUpdateable
	{
		bool IsVisible { get; set; }
        string Identity { get; set; }
		ICompositeSessionContainerController CompositeSessionContainerController { get; set; }
		int AxisFontSize { get; set; }
		int LabelFontSize { get; set; }
		AxisLabels AxisLabels { get; set; }
		Color BorderColor { get; set; }
		int BorderWidth { get; set; }
		/// <summary>
		/// A brush here, while Initialize takes a plain Color for the text.
		/// </summary>
		System.Windows.Media.SolidColorBrush TextColor { get; set; }
		Color DisplayBackgroundColor { get; set; }
		int CursorPointSize { get; set; }
		float DataSeriesSize { get; set; }
		Color CursorPointColor { get; set; }
		Color DataSeriesColor { get; set; }
		/// <summary>
		/// Holds SciChart's MeshPaletteMode, whereas Initialize and UpdateColoringMode take the
		/// plugin's own ColoringMode values.
		/// </summary>
		MeshPaletteMode MapColoringMode { get; set; }
		Color MapColor { get; set; }
		double MapOpacity { get; set; }
		double MapWireframeWidth { get; set; }
		bool ShowBackgroundBands { get; set; }
		bool ShowMajorGridlines { get; set; }
		bool ShowMinorGridlines { get; set; }
		bool ShowMajorTicks { get; set; }
		bool ShowMinorTicks { get; set; }
		bool ShowXyzGizmo { get; set; }
		bool ShowDataPointTooltips { get; set; }
		bool ShowMapPointTooltips { get; set; }
		string ParameterXName { get; set; }
		string ParameterZName { get; set; }
		/// <summary>
		/// Axis ranges use SciChart's DoubleRange, while MapData carries the same extents as
		/// separate Min and Max fields.
		/// </summary>
		DoubleRange YRange { get; set; }
		DoubleRange XRange { get; set; }
		DoubleRange ZRange { get; set; }
		string XAxisTitle { get; set; }
		string YAxisTitle { get; set; }
		string CurrentValueLabelText { get; set; }

		void Initialize(
			AxisLabels axisLabels,
			int axisFontSize,
			int labelFontSize,
			Color mapColor,
			double mapOpacity,
			double mapWireframeWidth,
			bool colorMap,
			ColoringMode coloringMode,
			bool showMap,
			bool showMapPointTooltips,
			bool showDataPointTooltips,
			bool showBackgroundBands,
			bool showMajorGridlines,
			bool showMinorGridlines,
			bool showMajorTicks,
			bool showMinorTicks,
			bool showXyzGizmo,
			Color textColor,
			Color borderColor,
			int borderWidth,
			int dataPointSize,
			int cursorPointSize,
			Color cursorPointColor
		);

		/// <summary>
		/// Being a struct, the grid is returned as a copy, so changing the map means assigning a
		/// whole new value.
		/// </summary>
		GridDataSetParams MapData { get; set; }

		void UpdateMapAppearance(bool showMap, bool colour);

		void UpdateColoringMode(ColoringMode mode);

		void SetCurrentSession(ICompositeSessionController primarySession);

		void AddDisplaySet(IDisplaySet displaySet);

		void RemoveDisplaySet(Guid instanceIdentifier);

		/// <summary>
		/// Names and units arrive in separate calls, matching an AxisLabels setting that can show
		/// names, units, both or neither.
		/// </summary>
		void SetParameterNamesForLabelText(string parameterName1, string parameterName2);

		void SetParameterUnitsForLabelText(string parameter1Unit, string parameter2Unit);

		void ToggleSelectedDisplaySetVisibility();

		void UpdateDisplaySetDataResult(Guid instanceIdentifier);

		bool ContainsParameterDisplaySet(Guid instanceIdentifier);

		void UpdatePoint(long point, Guid instanceIdentifier);

		void DeleteMap();

        void Reset();
	}
}
