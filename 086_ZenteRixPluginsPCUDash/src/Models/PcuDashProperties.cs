using ActiproSoftware.Windows;
using ZenteRix.Api.Presentation.CommonDisplayProperties;
using DisplayPropertyOptions = ZenteRix.Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions;
using ZenteRix.Plugins.PCUDash.Interfaces;
using ZenteRix.Plugins.PCUDash.ViewModels;

namespace ZenteRix.Plugins.PCUDash.Models;

/// <summary>
/// Models the data for the display properties for a presenter.
/// </summary>
internal sealed class PcuDashProperties : IPcuDashProperties
{
	/// <summary>
	/// Setters that only write through go to the view-model properties, not to the shared data, so
	/// they take effect on the view model directly.
	/// </summary>
	private readonly IPcuDashProperties viewModelProperties;
	/// <summary>
	/// Null until Initialise is called; every getter and setter that reads or writes data throws a
	/// NullReferenceException before then.
	/// </summary>
	private CommonPcuDashProperties data;

	public PcuDashProperties(IPcuDashProperties properties)
	{
		viewModelProperties = properties;
	}

	/// <summary>
	/// Gets or sets the automatic data refresh rate.
	/// </summary>
	public DisplayPropertyOptions.AutoDataRefreshRatesHz AutoDataRefreshRateHz
	{
		// Reads and writes go to the shared CommonPcuDashProperties, so another holder of the same
		// instance sees the change.
		get { return data.AutoDataRefreshRateHz; }
		set { data.AutoDataRefreshRateHz = value; }
	}

	/// <summary>
	/// Sets a value indicating whether parameters can be added.
	/// </summary>
	public bool CanAddParameters { set { viewModelProperties.CanAddParameters = value; } }

	/// <summary>
	/// Gets or sets the horizontal alignment.
	/// </summary>
	public ZenteRix.Api.Presentation.Displays.AtlasHorizontalAlignment HorizontalAlignment
	{
		get { return data.HorizontalAlignment; }
		set { data.HorizontalAlignment = value; }
	}

	/// <summary>
	/// Sets the maximum number of parameters.
	/// </summary>
	/// <value>
	/// The maximum parameters.
	/// </value>
	public int MaximumParameters { set { viewModelProperties.MaximumParameters = value; } }

	/// <summary>
	/// Gets or sets the raw file data to use for this dashboard.
	/// </summary>
	public RawFileData RawFileData
	{
		// The value is stored as given; a null assignment is kept and not replaced by
		// RawFileData.Auto.
		get { return data.RawFileData; }
		set { data.RawFileData = value; }
	}

	/// <summary>
	/// Gets the collection of simulators.
	/// </summary>
	public DeferrableObservableCollection<SimulatorDashViewModel> Simulators => data.Simulators;

	/// <summary>
	/// Gets or sets the vertical alignment.
	/// </summary>
	public ZenteRix.Api.Presentation.Displays.AtlasVerticalAlignment VerticalAlignment
	{
		get { return data.VerticalAlignment; }
		set { data.VerticalAlignment = value; }
	}

	/// <summary>
	/// Gets or sets the selected PCU Dash display name.
	/// </summary>
	public string SelectedPcuDashDisplayName
	{
		get { return data.SelectedPcuDashDisplayName; }
		set { data.SelectedPcuDashDisplayName = value; }
	}

	/// <summary>
	/// Notifies that the active raw file data has changed.
	/// </summary>
	public void NotifyActiveRawFileDataChanged()
	{
		// Forwarded so the view model raises the change, since this model holds no listeners of
		// its own.
		viewModelProperties.NotifyActiveRawFileDataChanged();
	}

	/// <summary>
	/// Initialises from the common data.
	/// </summary>
	/// <param name="initialData">The common data.</param>
	public void Initialise(CommonPcuDashProperties initialData)
	{
		// Replaces the backing store wholesale; values set on a previous instance are not carried
		// over.
		data = initialData;
	}
}
