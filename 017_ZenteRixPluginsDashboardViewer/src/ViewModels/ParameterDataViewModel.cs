/*
 * Holds one parameter's bindable display state: shown text, raw value, colours, icon, tooltip,
 * staleness, timestamp and width. Each notifying setter compares the new value with the stored one
 * and raises NotifyPropertyChanged only on a real change, so assigning the same value again causes
 * no update. Key, LookupKey and Name are fixed at construction, while IconIndex is a plain
 * property with no notification. CompareTo orders instances by RawData, numerically when both
 * sides parse as numbers and by ordinal text otherwise, which makes instances sortable.
 */
using ZenteRix.Api;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ZenteRix.Plugins.Dashboard.Viewer.ViewModels
{
  internal sealed class ParameterDataViewModel : ViewModelBase, IComparable, IParameterDataViewModel
  {
    private Color backgroundColor;
    private string displayData;
    private Color foregroundColor;
    private BitmapImage icon;
    private bool isStale;
    private string rawData;
    private bool showTooltip;
    private long timestamp;
    private string tooltipText;
    private double width;

    /// <summary>
    /// Starts with a transparent background, black text, empty display text, an IconIndex of -1 and
    /// the key's string form as LookupKey; Icon, RawData and TooltipText start null.
    /// </summary>
    public ParameterDataViewModel(
      Guid key,
      string name)
    {
      this.Key = key;
      this.Name = name;
      this.BackgroundColor = Colors.Transparent;
      this.ForegroundColor = Colors.Black;
      this.DisplayData = string.Empty;
      this.IconIndex = -1;
      this.LookupKey = key.ToString();
    }

    public Color BackgroundColor
    {
      get => this.backgroundColor;
      set
      {
        if (this.backgroundColor.Equals(value))
          return;
        this.backgroundColor = value;
        this.NotifyPropertyChanged(nameof (BackgroundColor));
      }
    }

    public string DisplayData
    {
      get => this.displayData;
      set
      {
        if (object.Equals(this.displayData, value))
          return;
        this.displayData = value;
        this.NotifyPropertyChanged(nameof (DisplayData));
      }
    }

    public Color ForegroundColor
    {
      get => this.foregroundColor;
      set
      {
        if (this.foregroundColor.Equals(value))
          return;
        this.foregroundColor = value;
        this.NotifyPropertyChanged(nameof (ForegroundColor));
      }
    }

    public BitmapImage Icon
    {
      get => this.icon;
      set
      {
        if (object.Equals(this.icon, value))
          return;
        this.icon = value;
        this.NotifyPropertyChanged(nameof (Icon));
      }
    }

    /// <summary>
    /// Unlike the neighbouring properties, changes here raise no property notification.
    /// </summary>
    public int IconIndex { get; set; }

    public bool IsStale
    {
      get => this.isStale;
      set
      {
        if (this.isStale == value)
          return;
        this.isStale = value;
        this.NotifyPropertyChanged(nameof (IsStale));
      }
    }

    public Guid Key { get; private set; }

    public string LookupKey { get; private set; }

    public string Name { get; private set; }

    public string RawData
    {
      get => this.rawData;
      set
      {
        if (object.Equals(this.rawData, value))
          return;
        this.rawData = value;
        this.NotifyPropertyChanged(nameof (RawData));
      }
    }

    public bool ShowTooltip
    {
      get => this.showTooltip;
      set
      {
        if (this.showTooltip == value)
          return;
        this.showTooltip = value;
        this.NotifyPropertyChanged(nameof (ShowTooltip));
      }
    }

    public long Timestamp
    {
      get => this.timestamp;
      set
      {
        if (this.timestamp == value)
          return;
        this.timestamp = value;
        this.NotifyPropertyChanged(nameof (Timestamp));
      }
    }

    public string TooltipText
    {
      get => this.tooltipText;
      set
      {
        if (object.Equals(this.tooltipText, value))
          return;
        this.tooltipText = value;
        this.NotifyPropertyChanged(nameof (TooltipText));
      }
    }

    /// <summary>
    /// Sameness is decided by ExtendedMath.Is rather than ==, so a value is stored and announced
    /// only when that call does not hold.
    /// </summary>
    public double Width
    {
      get => this.width;
      set
      {
        if (ExtendedMath.Is(this.width, value))
          return;
        this.width = value;
        this.NotifyPropertyChanged(nameof (Width));
      }
    }

    /// <summary>
    /// A null argument throws ArgumentNullException, and any object that is not an
    /// IParameterDataViewModel compares as equal (0). For example, RawData "10" against "9" parses
    /// on both sides, so 10.0 is compared with 9.0 and the result is positive, whereas ordinal text
    /// comparison would put "10" first. If either side fails to parse, for example "10" against
    /// "n/a" or a null value, the ordinal string comparison decides, and null sorts before any
    /// string.
    /// </summary>
    public int CompareTo(object other)
    {
      if (other == null)
        throw new ArgumentNullException(nameof (other));
      if (!(other is IParameterDataViewModel parameterDataViewModel))
        return 0;
      return this.IsNumeric(this.RawData) && this.IsNumeric(parameterDataViewModel.RawData) ? this.ToDouble(this.RawData).CompareTo(this.ToDouble(parameterDataViewModel.RawData)) : string.Compare(this.RawData, parameterDataViewModel.RawData, StringComparison.Ordinal);
    }

    /// <summary>
    /// Parses with NumberStyles.Any and the invariant culture, so values such as "1,000" or "
    /// -2.5e3 " count as numeric whatever the user's locale.
    /// </summary>
    private bool IsNumeric(string value) => double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double _);

    /// <summary>
    /// CompareTo calls this only after IsNumeric has succeeded for the same value, so the -1.0
    /// fallback is not reached from there.
    /// </summary>
    private double ToDouble(string value) => double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double result) ? result : -1.0;
  }
}
