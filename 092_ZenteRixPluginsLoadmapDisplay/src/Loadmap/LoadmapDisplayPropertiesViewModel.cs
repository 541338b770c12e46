namespace ZenteRix.Plugins.LoadmapDisplay.Loadmap
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.ComponentModel.DataAnnotations;
	using System.Windows.Media;
	using ActiproSoftware.Windows.Controls.Grids.PropertyEditors;
	using ZenteRix.Api.Core.Signals;
	using ZenteRix.Api.Presentation;
	using ZenteRix.Api.Presentation.Displays;
	using ZenteRix.Api.Presentation.ViewModels;
	using ZenteRix.Api.Presentation.Workbooks;
	using ZenteRix.Platform.Presentation.Wpf;
	using ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;
	using ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid;
	using ZenteRix.Plugins.DisplaySetHelper.DisplaySets;
	using ZenteRix.Plugins.LoadmapDisplay.Interfaces;

	using Properties;

	/// <summary>
	/// View Model for the properties on a Loadmap Display
	/// </summary>
	internal sealed class LoadmapDisplayPropertiesViewModel : DisplayPropertiesViewModelBase<ILoadmapDisplayViewModel>, IConfigurationSortComparer, ILoadmapDisplayPropertiesViewModel, IDisplayPropertiesViewModel
	{
		/// <summary>
		/// Maps category names to their position in the grid: General first, then Data, then
		/// Appearance. The keys are the localized resource strings, so they must match the strings
		/// used by the LocalizedCategory attributes below. Two categories that resolve to the same
		/// text would throw when this static initializer runs.
		/// </summary>
		private static readonly Dictionary<string, int> OrderedCategories = new Dictionary<string, int>
			                                                                    {
				                                                                    { Resources.DisplayPropertyCategoryGeneral, 0 },
				                                                                    { Resources.DisplayPropertyCategoryData, 1 },
				                                                                    { Resources.DisplayPropertyCategoryAppearance, 2 },
			                                                                    };

		/// <summary>
		/// Initializes a new instance of the <see cref="LoadmapDisplayPropertiesViewModel"/> class.
		/// </summary>
		/// <param name="displayPropertyService">The DisplayPropertyService</param>
		/// <param name="workbookService">The WorkbookService</param>
		/// <param name="signalBus">The SignalBus</param>
		public LoadmapDisplayPropertiesViewModel(IDisplayPropertyService displayPropertyService, IWorkbookService workbookService, ISignalBus signalBus)
			: base(displayPropertyService, workbookService, signalBus)
		{
			// The comparer is built once per instance over the shared static ordering.
			// Display(Order) then ranks properties only within a category; for example,
			// BackgroundColor (Order 2) sorts inside General.
			this.SortComparer = new OrderedCategorySortComparer(OrderedCategories);
		}

		#region IConfigurationSortComparer implementation

		/// <summary>
		/// Gets the ISortComparer for the properties grid
		/// </summary>
		[Browsable(false)]
		public ISortComparer SortComparer { get; }

		#endregion

		#region Marked properties

		/// <summary>
		/// Gets or sets the BackgroundColor property
		/// </summary>
		/// <value>The BackgroundColor.</value>
		[LocalizedCategory("DisplayPropertyCategoryGeneral", typeof(Resources))]
		[LocalizedDisplayName("DisplayPropertyBackgroundColourName", typeof(Resources))]
		[LocalizedDescription("DisplayPropertyBackgroundColourDescription", typeof(Resources))]
		[Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
		[Display(Order = 2)]
		public Color BackgroundColor
		{
			// The display view model stores an Atlas colour, while the editor works with a WPF
			// Media colour. The value is converted on read here and converted back on write.
			get => this.ViewModel.BackgroundColor.ToMediaColor();
			// The current value is passed first so SetPropertyValue can compare it with the new
			// value before it applies the conversion and writes the result back.
			set => this.SetPropertyValue(this.BackgroundColor, value, v => this.ViewModel.BackgroundColor = v.ToAtlasColor());
		}

		/// <summary>
		/// Gets or sets the DataPointMode
		/// </summary>
		[LocalizedCategory("DisplayPropertyCategoryData", typeof(Resources))]
		[LocalizedDisplayName("DisplayPropertyNameDataPointMode", typeof(Resources))]
		[LocalizedDescription("DisplayPropertyDescriptionDataPointMode", typeof(Resources))]
		[RefreshProperties(RefreshProperties.All)]
		[Display(Order = 0)]
		public DataPointMode DataPointMode
		{
			get => this.ViewModel.DataPointMode;
			set
			{
				// SetPropertyValue returns true only when the value actually changed. The grid
				// then re-queries the two mode-dependent fields, so their read-only state follows
				// the new mode; without these notifications they would keep the editability of the
				// previous mode.
				if (this.SetPropertyValue(this.DataPointMode, value, v => this.ViewModel.DataPointMode = v))
				{
					this.NotifyPropertyChanged(nameof(this.FixedFrequencyHertz));
					this.NotifyPropertyChanged(nameof(this.FixedSampleCount));
				}
			}
		}

		/// <summary>
		/// Gets or sets the FixedFrequencyHertz property
		/// </summary>
		/// <value>The FixedFrequencyHertz.</value>
		[LocalizedCategory("DisplayPropertyCategoryData", typeof(Resources))]
		[LocalizedDisplayName("DisplayPropertyNameFixedFrequencyHertz", typeof(Resources))]
		[LocalizedDescription("DisplayPropertyDescriptionFixedFrequencyHertz", typeof(Resources))]
		[ReadOnly(false)]
		[Display(Order = 1)]
		public double FixedFrequencyHertz
		{
			get => this.ViewModel.FixedFrequencyHertz;
			set => this.SetPropertyValue(this.FixedFrequencyHertz, value, v => this.ViewModel.FixedFrequencyHertz = v);
		}

		/// <summary>
		/// Gets or sets the FixedSampleCount property
		/// </summary>
		/// <value>The FixedSampleCount.</value>
		[LocalizedCategory("DisplayPropertyCategoryData", typeof(Resources))]
		[LocalizedDisplayName("DisplayPropertyNameFixedSampleCount", typeof(Resources))]
		[LocalizedDescription("DisplayPropertyDescriptionFixedSampleCount", typeof(Resources))]
		[ReadOnly(false)]
		[Display(Order = 2)]
		public int FixedSampleCount
		{
			get => this.ViewModel.FixedSampleCount;
			set => this.SetPropertyValue(this.FixedSampleCount, value, v => this.ViewModel.FixedSampleCount = v);
		}

		/// <summary>
		/// Gets or sets the RefreshPerLap property
		/// </summary>
		/// <value>The RefreshPerLap.</value>
		[LocalizedCategory("DisplayPropertyCategoryData", typeof(Resources))]
		[LocalizedDisplayName("DisplayPropertyRefreshPerLapName", typeof(Resources))]
		[LocalizedDescription("DisplayPropertyRefreshPerLapDescription", typeof(Resources))]
		[ReadOnly(false)]
		[Display(Order = 3)]
		public bool RefreshPerLap
		{
			get => this.ViewModel.RefreshPerLap;
			set => this.SetPropertyValue(this.RefreshPerLap, value, v => this.ViewModel.RefreshPerLap = v);
		}

		/// <summary>
		/// Gets or sets the XBucketCount property
		/// </summary>
		/// <value>The XBucketCount.</value>
		[LocalizedCategory("DisplayPropertyCategoryData", typeof(Resources))]
		[LocalizedDisplayName("DisplayPropertyNameXBucketCount", typeof(Resources))]
		[LocalizedDescription("DisplayPropertyDescriptionXBucketCount", typeof(Resources))]
		[Editor(typeof(LoadmapBucketsMinMaxPropertyEditor), typeof(PropertyEditor))]
		[ReadOnly(false)]
		[Display(Order = 4)]
		public int XBucketCount
		{
			// Both bucket counts use the min/max bucket editor. Any range limit comes from that
			// editor; the setter itself forwards the value without checking it.
			get => this.ViewModel.XBucketCount;
			set => this.SetPropertyValue(this.XBucketCount, value, v => this.ViewModel.XBucketCount = v);
		}

		/// <summary>
		/// Gets or sets the YBucketCount property
		/// </summary>
		/// <value>The YBucketCount.</value>
		[LocalizedCategory("DisplayPropertyCategoryData", typeof(Resources))]
		[LocalizedDisplayName("DisplayPropertyNameYBucketCount", typeof(Resources))]
		[LocalizedDescription("DisplayPropertyDescriptionYBucketCount", typeof(Resources))]
		[Editor(typeof(LoadmapBucketsMinMaxPropertyEditor), typeof(PropertyEditor))]
		[ReadOnly(false)]
		[Display(Order = 5)]
		public int YBucketCount
		{
			get => this.ViewModel.YBucketCount;
			set => this.SetPropertyValue(this.YBucketCount, value, v => this.ViewModel.YBucketCount = v);
		}

		/// <summary>
		/// Gets or sets the ColourBarPlacement property
		/// </summary>
		/// <value>The ColourBarPlacement.</value>
		[LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Resources))]
		[LocalizedDisplayName("DisplayPropertyNameColourBarPlacement", typeof(Resources))]
		[LocalizedDescription("DisplayPropertyRefreshPerLapDescription", typeof(Resources))]
		[ReadOnly(false)]
		[Display(Order = 1)]
		public System.Windows.Controls.Dock ColourBarPlacement
		{
			get => this.ViewModel.ColourBarPlacement;
			set => this.SetPropertyValue(this.ColourBarPlacement, value, v => this.ViewModel.ColourBarPlacement = v);
		}

		/// <summary>
		/// Gets or sets the MaximumColour
		/// </summary>
		/// <value>The MaximumColour.</value>
		[LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Resources))]
		[LocalizedDisplayName("DisplayPropertyNameMaximumColour", typeof(Resources))]
		[LocalizedDescription("DisplayPropertyDescriptionMaximumColour", typeof(Resources))]
		[Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
		public Color MaximumColour
		{
			// Unlike BackgroundColor, these colours are passed straight through with no
			// conversion, so the view model's property must already be a Media Color.
			get => this.ViewModel.MaximumColour;
			set => this.SetPropertyValue(this.MaximumColour, value, v => this.ViewModel.MaximumColour = v);
		}

		/// <summary>
		/// Gets or sets the MinimumColour
		/// </summary>
		/// <value>The MinimumColour.</value>
		[LocalizedCategory("DisplayPropertyCategoryAppearance", typeof(Resources))]
		[LocalizedDisplayName("DisplayPropertyNameMinimumColour", typeof(Resources))]
		[LocalizedDescription("DisplayPropertyDescriptionMinimumColour", typeof(Resources))]
		[Editor(typeof(AtlasColorPropertyEditor), typeof(PropertyEditor))]
		public Color MinimumColour
		{
			get => this.ViewModel.MinimumColour;
			set => this.SetPropertyValue(this.MinimumColour, value, v => this.ViewModel.MinimumColour = v);
		}

		/// <summary>
		/// Gets whether the requested propertyName is read only
		/// </summary>
		/// <param name="propertyName">The property name</param>
		/// <returns>A Boolean indicating whether to show the editor as read only</returns>
		public override bool GetPropertyReadOnly(string propertyName)
		{
			// Cross-check the data point mode to see if the property should be read only or not
			switch (propertyName)
			{
				// The [ReadOnly(false)] attribute is only the static default; the effective
				// read-only state for the two mode-dependent fields is decided here on every
				// query, from the current DataPointMode.
				case nameof(this.FixedFrequencyHertz):
					// Frequency is editable only in FixedFrequency mode. In any other mode,
					// including values added to DataPointMode later, it stays read-only.
					return this.DataPointMode != DataPointMode.FixedFrequency;

				case nameof(this.FixedSampleCount):
					// Sample count is editable only in FixedSampleCount mode, so at most one of
					// the two fields is editable at a time.
					return this.DataPointMode != DataPointMode.FixedSampleCount;

				default:
					// All other properties defer to the base rule, so this override only tightens
					// the two mode-dependent fields and leaves the rest unchanged.
					return base.GetPropertyReadOnly(propertyName);
			}
		}

		#endregion

		/// <summary>
		/// Explicit implementation of the interface member. It forwards to the base
		/// TitleBarVisible, so both paths read and write the same underlying state.
		/// </summary>
		bool ILoadmapDisplayPropertiesViewModel.TitleBarVisible
		{
			get => base.TitleBarVisible;
			set => base.TitleBarVisible = value;
		}
	}
}
