/*
 * Exposes the selected waveform parameter's display and post-processing settings to a property
 * grid, with each property reading from and writing to the shared ParameterController from the
 * base class. Nearly every getter first checks the controller's IsAvailable flag and returns a
 * fixed fallback when it is false, and the matching setter then does nothing. The paired limits
 * (display, critical, warning) refuse a value that would cross the other end of the pair. Some
 * setters also push the change into the function definition when the parameter is a function. Grid
 * categories are ranked by a comparer built from a static map, and controller change events come
 * back out as property notifications under the same name.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel.DataAnnotations;
using System;
using System.Globalization;
using System.Linq;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.ParameterProperties;
using ZenteRix.Api.Core;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;
using ZenteRix.Api;
using ZenteRix.Platform.Presentation.Wpf.ParameterProperties;
using ZenteRix.Platform.Presentation.Wpf.UserControls.PropertyGrid;
using ZenteRix.Plugins.WaveformDisplay.Properties;
using ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid;

namespace ZenteRix.Plugins.WaveformDisplay.ViewModels
{
  /// <summary>
  /// Each bound property follows one pattern: check availability, write to the controller only when
  /// needed, then raise PropertyChanged so the grid reads the value again.
  /// </summary>
  internal sealed class WaveformParameterPropertiesViewModel : SelectedParameterPropertiesViewModel, IConfigurationSortComparer
  {
    #region Private constants
    /// <summary>
    /// Maps each localized category title to its rank, from General (0) to Details (4), so the
    /// comparer can place categories in that order rather than alphabetically. The keys are
    /// resource strings, so a category is ranked only when its displayed title matches one of them
    /// exactly.
    /// </summary>
    private static readonly Dictionary<string, int> OrderedCategories = new Dictionary<string, int>()
    {
      { Platform.Presentation.Wpf.Properties.PresentationResources.PropertyCategoryGeneral, 0 },
      { Platform.Presentation.Wpf.Properties.PresentationResources.PropertyCategoryTrace, 1 },
      { Platform.Presentation.Wpf.Properties.PresentationResources.PropertyCategoryLimits, 2 },
      { Platform.Presentation.Wpf.Properties.PresentationResources.PropertyCategoryPostProcessing, 3 },
      { Platform.Presentation.Wpf.Properties.PresentationResources.PropertyCategoryDetails, 4 }
    };
    #endregion

    #region Construction
    public WaveformParameterPropertiesViewModel(IParameterPropertyService parameterPropertyService,
      IParameterController parameterController,
      ISignalBus signalBus,
      IDispatcherSchedulerProvider dispatcherSchedulerProvider,
      IFunctionService functionService)
      : base(parameterPropertyService, parameterController, signalBus, dispatcherSchedulerProvider, functionService)
    {
      // Each instance gets its own comparer, but all of them read the same static ranking map.
      this.SortComparer = new OrderedCategorySortComparer(WaveformParameterPropertiesViewModel.OrderedCategories);
    }
    #endregion

    #region Model Properties
    /// <summary>
    /// Browsable(false) keeps the comparer off the grid; the grid reaches it through
    /// IConfigurationSortComparer instead.
    /// </summary>
    [Browsable(false)]
    public Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid.ISortComparer SortComparer { get; }

    [LocalizedCategory("PropertyCategoryGeneral", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [LocalizedDisplayName("PropertyNameFormatString", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [LocalizedDescription("PropertyDescriptionFormatString", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [Display(Order = 2)]
    public string FormatString
    {
      get
      {
        // An empty string is shown while no parameter is available, so the grid never reads a
        // format from a missing controller.
        if (!this.ParameterController.IsAvailable)
          return string.Empty;

        return this.ParameterController.FormatString;
      }
      set
      {
        if (!this.ParameterController.IsAvailable)
          return;

        // The controller and the function definition are written only when the text has actually
        // changed, so setting the same string again does not rewrite the function definition.
        if (this.ParameterController.FormatString != value)
        {
          this.ParameterController.FormatString = value;

          if (this.ParameterController.IsFunction)
          {
            // If the parameter is a function, we also need to adjust the function definition.
            this.UpdateFunctionDefinitionFormatString(this.Name, value);
          }
        }

        // The notification is raised even when the value did not change, so the grid still
        // refreshes after an edit that changes nothing. It is skipped only when the controller is
        // unavailable.
        this.NotifyPropertyChanged(nameof(FormatString));
      }
    }

    [LocalizedCategory("PropertyCategoryGeneral", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [LocalizedDisplayName("PropertyNameShowUnits", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [LocalizedDescription("PropertyDescriptionShowUnits", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [Display(Order = 3)]
    public bool ShowUnits
    {
      get
      {
        if (!this.ParameterController.IsAvailable)
          return false;

        return this.ParameterController.ShowUnits;
      }
      set
      {
        if (!this.ParameterController.IsAvailable)
          return;

        // Unlike FormatString, the value is written even when it equals the current one, and a
        // notification follows every time.
        this.ParameterController.ShowUnits = value;

        this.NotifyPropertyChanged(nameof(ShowUnits));
      }
    }

    [LocalizedCategory("ParameterPropertyCategoryTrace", typeof(Resources))]
    [LocalizedDisplayName("ParameterPropertyDistributionTopName", typeof(Resources))]
    [LocalizedDescription("ParameterPropertyDistributionMaximumDescription", typeof(Resources))]
    [Display(Order = 0)]
    public int DistributionMaximum
    {
      get
      {
        if (!this.ParameterController.IsAvailable)
          return 0;

        return this.ParameterController.DistributionMaximum;
      }
      set
      {
        if (!this.ParameterController.IsAvailable)
          return;

        // No ordering check against DistributionMinimum is made here; any int is passed straight
        // to the controller.
        if (this.ParameterController.DistributionMaximum != value)
        {
          this.ParameterController.DistributionMaximum = value;
        }

        // As with FormatString, the notification is raised even when the comparison above finds
        // the value unchanged.
        this.NotifyPropertyChanged(nameof(DistributionMaximum));
      }
    }

    [LocalizedCategory("ParameterPropertyCategoryTrace", typeof(Resources))]
    [LocalizedDisplayName("ParameterPropertyDistributionBottomName", typeof(Resources))]
    [LocalizedDescription("ParameterPropertyDistributionMinimumDescription", typeof(Resources))]
    [Display(Order = 1)]
    public int DistributionMinimum
    {
      get
      {
        if (!this.ParameterController.IsAvailable)
          return 0;

        return this.ParameterController.DistributionMinimum;
      }
      set
      {
        if (!this.ParameterController.IsAvailable)
          return;

        if (this.ParameterController.DistributionMinimum != value)
        {
          this.ParameterController.DistributionMinimum = value;
        }

        this.NotifyPropertyChanged(nameof(DistributionMinimum));
      }
    }

    [LocalizedCategory("ParameterPropertyCategoryTrace", typeof(Resources))]
    [LocalizedDisplayName("ParameterPropertyTraceWidthName", typeof(Resources))]
    [LocalizedDescription("ParameterPropertyTraceWidthDescription", typeof(Resources))]
    [Display(Order = 4)]
    public int TraceWidth
    {
      get
      {
        // Falls back to 1 rather than 0, so an unavailable parameter still reports the narrowest
        // drawable width.
        if (!this.ParameterController.IsAvailable)
          return 1;

        // The width is read through the controller's generic key-value store under the key
        // "TraceWidth" rather than through a typed property. The setter below must use the same
        // key.
        var width = this.ParameterController.GetValue<int>("TraceWidth");

        // A stored 0, for example when nothing was ever saved under the key, is reported as 1.
        // Only 0 is remapped; other values are returned as they are.
        if (width == 0)
          width = 1;

        return width;
      }
      set
      {
        if (!this.ParameterController.IsAvailable)
          return;

        // Clamps the value to the range 1 to 10 before storing it: -3 or 0 becomes 1, 15 becomes
        // 10, and 4 is stored as 4.
        if (value <= 0)
          value = 1;

        if (value > 10)
          value = 10;

        this.ParameterController.SetValue("TraceWidth", value);

        this.NotifyPropertyChanged(nameof(TraceWidth));
      }
    }

    [LocalizedCategory("ParameterPropertyCategoryTrace", typeof(Resources))]
    [LocalizedDisplayName("ParameterPropertyTraceStyleName", typeof(Resources))]
    [LocalizedDescription("ParameterPropertyTraceStyleDescription", typeof(Resources))]
    [Display(Order = 2)]
    public TraceLineStyle TraceStyle
    {
      get
      {
        // Returns the enum's default member while no parameter is available.
        if (!this.ParameterController.IsAvailable)
          return default;

        // Read from the same key-value store as TraceWidth, under the key "TraceStyle".
        return this.ParameterController.GetValue<TraceLineStyle>("TraceStyle");
      }
      set
      {
        if (!this.ParameterController.IsAvailable)
          return;

        this.ParameterController.SetValue("TraceStyle", value);

        this.NotifyPropertyChanged(nameof(TraceStyle));
      }
    }

    [LocalizedCategory("ParameterPropertyCategoryTrace", typeof(Resources))]
    [LocalizedDisplayName("ParameterPropertyLineStyleName", typeof(Resources))]
    [LocalizedDescription("ParameterPropertyLineStyleDescription", typeof(Resources))]
    [Display(Order = 3)]
    public LineStyle LineStyle
    {
      get
      {
        if (!this.ParameterController.IsAvailable)
          return default;

        // Stored under the key "LineStyle", separately from TraceStyle.
        return this.ParameterController.GetValue<LineStyle>("LineStyle");
      }
      set
      {
        if (!this.ParameterController.IsAvailable)
          return;

        this.ParameterController.SetValue("LineStyle", value);

        this.NotifyPropertyChanged(nameof(LineStyle));
      }
    }

    [LocalizedCategory("PropertyCategoryTrace", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [LocalizedDisplayName("PropertyNameYScaleMode", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [LocalizedDescription("PropertyDescriptionYScaleMode", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [Display(Order = 5)]
    public ParameterYScaleMode YScaleMode
    {
      get
      {
        // This getter and its setter do not check IsAvailable, so they reach the controller even
        // when the other properties would fall back.
        return this.ParameterController.YScaleMode;
      }
      set
      {
        // Returns early when the mode is unchanged, so no notification is raised for a repeated
        // value.
        if (this.ParameterController.YScaleMode == value)
          return;

        this.ParameterController.YScaleMode = value;

        this.NotifyPropertyChanged(nameof(YScaleMode));
      }
    }

    [LocalizedCategory("PropertyCategoryLimits", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [LocalizedDisplayName("PropertyNameClipTrace", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [LocalizedDescription("PropertyDescriptionClipTrace", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [Display(Order = 0)]
    public bool ClipTrace
    {
      get
      {
        if (!this.ParameterController.IsAvailable)
          return false;

        return this.ParameterController.ClipTrace;
      }
      set
      {
        if (!this.ParameterController.IsAvailable)
          return;

        // The early return for an unchanged value also skips the notification, unlike FormatString
        // and the limit setters.
        if (this.ParameterController.ClipTrace == value)
          return;

        this.ParameterController.ClipTrace = value;

        this.NotifyPropertyChanged(nameof(ClipTrace));
      }
    }

    [LocalizedCategory("PropertyCategoryLimits", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [LocalizedDisplayName("PropertyNameDisplayMaximum", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [LocalizedDescription("PropertyDescriptionDisplayMaximum", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [Display(Order = 1)]
    public double DisplayMaximum
    {
      get
      {
        if (!this.ParameterController.IsAvailable)
          return 0d;

        return this.ParameterController.DisplayMaximum;
      }
      set
      {
        if (!this.ParameterController.IsAvailable)
          return;

        // A maximum below the current DisplayMinimum is dropped silently, with no notification.
        // For example, with a minimum of 10, setting 5 changes nothing, while setting 10 is
        // accepted because equal ends are allowed.
        if (value < this.DisplayMinimum)
          return;

        // Double.Equals compares the stored value with the new one. The controller and the
        // function definition are only written when they differ.
        if (!this.ParameterController.DisplayMaximum.Equals(value))
        {
          this.ParameterController.DisplayMaximum = value;

          // Only the display, warning and format settings are copied into the function definition
          // here. The critical limits change the controller alone.
          if (this.ParameterController.IsFunction)
          {
            // If the parameter is a function, we also need to adjust the function definition.
            this.UpdateFunctionDefinitionDisplayMaximum(this.Name, value);
          }
        }

        this.NotifyPropertyChanged(nameof(DisplayMaximum));
      }
    }

    [LocalizedCategory("PropertyCategoryLimits", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [LocalizedDisplayName("PropertyNameDisplayMinimum", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [LocalizedDescription("PropertyDescriptionDisplayMinimum", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [Display(Order = 2)]
    public double DisplayMinimum
    {
      get
      {
        if (!this.ParameterController.IsAvailable)
          return 0d;

        return this.ParameterController.DisplayMinimum;
      }
      set
      {
        if (!this.ParameterController.IsAvailable)
          return;

        // Mirrors the DisplayMaximum rule: a minimum above the current maximum is ignored. For
        // example, with a maximum of 100, setting 150 leaves the stored minimum unchanged and
        // raises no notification.
        if (value > this.DisplayMaximum)
          return;

        if (!this.ParameterController.DisplayMinimum.Equals(value))
        {
          this.ParameterController.DisplayMinimum = value;

          if (this.ParameterController.IsFunction)
          {
            // If the parameter is a function, we also need to adjust the function definition.
            this.UpdateFunctionDefinitionDisplayMinimum(this.Name, value);
          }
        }

        this.NotifyPropertyChanged(nameof(DisplayMinimum));
      }
    }

    [LocalizedCategory("PropertyCategoryLimits", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [LocalizedDisplayName("PropertyNameCriticalMaximum", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [LocalizedDescription("PropertyDescriptionCriticalMaximum", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [TypeConverter(typeof(Platform.Presentation.Wpf.Converters.TextConversionConverter))]
    [Display(Order = 3)]
    public double CriticalMaximum
    {
      get
      {
        if (!this.ParameterController.IsAvailable)
          return 0d;

        return this.ParameterController.CriticalMaximum;
      }
      set
      {
        // The ordering check runs before the availability check and reads CriticalMinimum through
        // its getter. Either check alone stops the write, and a rejected value raises no
        // notification.
        if (value < this.CriticalMinimum)
          return;

        if (!this.ParameterController.IsAvailable)
          return;

        if (!this.ParameterController.CriticalMaximum.Equals(value))
        {
          // Critical limits are written to the controller only. Unlike the display and warning
          // limits, they are never copied into a function definition.
          this.ParameterController.CriticalMaximum = value;
        }

        this.NotifyPropertyChanged(nameof(CriticalMaximum));
      }
    }

    [LocalizedCategory("PropertyCategoryLimits", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [LocalizedDisplayName("PropertyNameCriticalMinimum", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [LocalizedDescription("PropertyDescriptionCriticalMinimum", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [TypeConverter(typeof(Platform.Presentation.Wpf.Converters.TextConversionConverter))]
    [Display(Order = 4)]
    public double CriticalMinimum
    {
      get
      {
        if (!this.ParameterController.IsAvailable)
          return 0d;

        return this.ParameterController.CriticalMinimum;
      }
      set
      {
        // A minimum above CriticalMaximum is rejected. For example, with a maximum of 50, setting
        // 60 does nothing, while 50 is accepted.
        if (value > this.CriticalMaximum)
          return;

        if (!this.ParameterController.IsAvailable)
          return;

        if (!this.ParameterController.CriticalMinimum.Equals(value))
        {
          this.ParameterController.CriticalMinimum = value;
        }

        this.NotifyPropertyChanged(nameof(CriticalMinimum));
      }
    }

    [LocalizedCategory("PropertyCategoryLimits", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [LocalizedDisplayName("PropertyNameWarningMaximum", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [LocalizedDescription("PropertyDescriptionWarningMaximum", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [TypeConverter(typeof(Platform.Presentation.Wpf.Converters.TextConversionConverter))]
    [Display(Order = 5)]
    public double WarningMaximum
    {
      get
      {
        if (!this.ParameterController.IsAvailable)
          return 0d;

        return this.ParameterController.WarningMaximum;
      }
      set
      {
        // Same ordering rule as the critical pair. Here a change is also copied into the function
        // definition when the parameter is a function.
        if (value < this.WarningMinimum)
          return;

        if (!this.ParameterController.IsAvailable)
          return;

        if (!this.ParameterController.WarningMaximum.Equals(value))
        {
          this.ParameterController.WarningMaximum = value;

          if (this.ParameterController.IsFunction)
          {
            // If the parameter is a function, we also need to adjust the function definition.
            this.UpdateFunctionDefinitionWarningMaximum(this.Name, value);
          }
        }

        this.NotifyPropertyChanged(nameof(WarningMaximum));
      }
    }

    [LocalizedCategory("PropertyCategoryLimits", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [LocalizedDisplayName("PropertyNameWarningMinimum", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [LocalizedDescription("PropertyDescriptionWarningMinimum", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [TypeConverter(typeof(Platform.Presentation.Wpf.Converters.TextConversionConverter))]
    [Display(Order = 6)]
    public double WarningMinimum
    {
      get
      {
        if (!this.ParameterController.IsAvailable)
          return 0d;

        return this.ParameterController.WarningMinimum;
      }
      set
      {
        // A warning minimum above WarningMaximum is ignored silently. For example, with a maximum
        // of 20, setting 25 leaves both the controller and the function definition untouched.
        if (value > this.WarningMaximum)
          return;

        if (!this.ParameterController.IsAvailable)
          return;

        if (!this.ParameterController.WarningMinimum.Equals(value))
        {
          this.ParameterController.WarningMinimum = value;

          if (this.ParameterController.IsFunction)
          {
            // If the parameter is a function, we also need to adjust the function definition.
            this.UpdateFunctionDefinitionWarningMinimum(this.Name, value);
          }
        }

        this.NotifyPropertyChanged(nameof(WarningMinimum));
      }
    }

    [LocalizedCategory("PropertyCategoryLimits", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [LocalizedDisplayName("PropertyNameShowCriticalLimits", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [LocalizedDescription("PropertyDescriptionShowCriticalLimits", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [Display(Order = 7)]
    public bool ShowCriticalLimits
    {
      get
      {
        if (!this.ParameterController.IsAvailable)
          return false;

        return this.ParameterController.ShowCriticalLimits;
      }
      set
      {
        if (!this.ParameterController.IsAvailable)
          return;

        // The flag is written and announced on every set, whatever its previous value.
        this.ParameterController.ShowCriticalLimits = value;

        this.NotifyPropertyChanged(nameof(ShowCriticalLimits));
      }
    }

    [LocalizedCategory("PropertyCategoryLimits", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [LocalizedDisplayName("PropertyNameShowWarningLimits", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [LocalizedDescription("PropertyDescriptionShowWarningLimits", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [Display(Order = 8)]
    public bool ShowWarningLimits
    {
      get
      {
        if (!this.ParameterController.IsAvailable)
          return false;

        return this.ParameterController.ShowWarningLimits;
      }
      set
      {
        if (!this.ParameterController.IsAvailable)
          return;

        this.ParameterController.ShowWarningLimits = value;

        this.NotifyPropertyChanged(nameof(ShowWarningLimits));
      }
    }

    [LocalizedCategory("PropertyCategoryLimits", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [LocalizedDisplayName("PropertyNameAdditionalMarkers", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [LocalizedDescription("PropertyDescriptionAdditionalMarkers", typeof(Platform.Presentation.Wpf.Properties.PresentationResources))]
    [Display(Order = 9)]
    public string AdditionalMarkers
    {
      get
      {
        // Returns null rather than an empty string while no parameter is available. The setter,
        // however, stores an empty string for null.
        if (!this.ParameterController.IsAvailable)
          return null;

        return this.ParameterController.AdditionalMarkers;
      }
      set
      {
        if (!this.ParameterController.IsAvailable)
          return;

        // Every comma-separated entry must parse as a number in invariant culture, or the whole
        // string is rejected and the stored markers stay as they were. For example "1.5,2" is
        // stored, while "1.5,x" changes nothing. A null or empty value clears the markers, while an
        // empty entry such as the one in "1,,2" fails to parse.
        foreach (string s in string.IsNullOrEmpty(value) ? new string[0] : value.Split(','))
        {
          // NumberStyles.Any allows whitespace around each entry, so "1.5, 2" passes. Invariant
          // culture means the decimal separator is always a dot, whatever the user's locale.
          if (!Double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out _))
            return;
        }

        // Only reached when every entry parsed, so the controller never holds a partly valid list.
        this.ParameterController.AdditionalMarkers = value ?? string.Empty;

        this.NotifyPropertyChanged(nameof(AdditionalMarkers));
      }
    }

    public override bool GetPropertyReadOnly(string propertyName)
    {
      switch (propertyName)
      {
        case (nameof(TrendType)):
          // TrendType is locked while a filter is set. With no filter, it is locked only when
          // IsDifference is on.
          return this.FilterType == FilterType.None ? this.IsDifference : true;
        case (nameof(FilterType)):
          // FilterType is locked while any trend is set. Otherwise it follows IsDifference. The
          // trend and the filter therefore exclude each other, and IsDifference locks both.
          return this.TrendType != Api.Data.TrendType.None ? true : this.IsDifference;
        case (nameof(IsDifference)):
          // IsDifference leaves the switch and is decided by the checks below. Every other name
          // goes to the base class.
          break;
        default:
          return base.GetPropertyReadOnly(propertyName);
      }

      // A difference trace is not offered for text-converted parameters or for function
      // parameters, so IsDifference is always read-only for them.
      if (this.ParameterController.Conversion.IsTextConversion || this.ParameterController.Parameter.IsFunction)
        return true;

      // IsDifference is locked while a filter or a trend is active. For example, with no filter,
      // no trend and a numeric non-function parameter, all three of TrendType, FilterType and
      // IsDifference are editable. Setting a trend then locks FilterType and IsDifference, but
      // leaves TrendType editable.
      return this.FilterType != FilterType.None || this.TrendType != Api.Data.TrendType.None;
    }
    #endregion

    #region Post-processing properties
    [LocalizedCategory("PropertyCategoryPostProcessing", typeof(Resources))]
    [LocalizedDisplayName("ParameterPropertyInterpolateBetweenSamplesName", typeof(Resources))]
    [LocalizedDescription("ParameterPropertyInterpolateBetweenSamplesDescription", typeof(Resources))]
    [Display(Order = 0)]
    public bool InterpolateBetweenSamples
    {
      get
      {
        // Interpolation is reported as off while no parameter is available.
        if (!this.ParameterController.IsAvailable)
          return false;

        return this.ParameterController.InterpolateBetweenSamples;
      }
      set
      {
        if (!this.ParameterController.IsAvailable)
          return;

        this.ParameterController.InterpolateBetweenSamples = value;

        this.NotifyPropertyChanged(nameof(InterpolateBetweenSamples));
      }
    }

    [LocalizedCategory("PropertyCategoryPostProcessing", typeof(Resources))]
    [LocalizedDisplayName("ParameterPropertySampleModeName", typeof(Resources))]
    [LocalizedDescription("ParameterPropertySampleModeDescription", typeof(Resources))]
    [Display(Order = 1)]
    public SampleMode SampleMode
    {
      get
      {
        // Returns the enum's default member while no parameter is available.
        if (!this.ParameterController.IsAvailable)
          return default;

        return this.ParameterController.SampleMode;
      }
      set
      {
        if (!this.ParameterController.IsAvailable)
          return;

        this.ParameterController.SampleMode = value;

        this.NotifyPropertyChanged(nameof(SampleMode));
      }
    }

    [LocalizedCategory("PropertyCategoryPostProcessing", typeof(Resources))]
    [LocalizedDisplayName("ParameterPropertyWeightedStatisticsName", typeof(Resources))]
    [LocalizedDescription("ParameterPropertyWeightedStatisticsDescription", typeof(Resources))]
    [Display(Order = 2)]
    public bool WeightedStatistics
    {
      get
      {
        // Unlike the other flags, this one falls back to true while no parameter is available.
        if (!this.ParameterController.IsAvailable)
          return true;

        return this.ParameterController.WeightedStatistics;
      }
      set
      {
        if (!this.ParameterController.IsAvailable)
          return;

        this.ParameterController.WeightedStatistics = value;

        this.NotifyPropertyChanged(nameof(WeightedStatistics));
      }
    }

    /// <summary>
    /// The trend the trace shows in place of the samples (end of straight: one value a lap).
    /// </summary>
    [LocalizedCategory("PropertyCategoryPostProcessing", typeof(Resources))]
    [Display(Order = 3)]
    public TrendType TrendType
    {
      get
      {
        if (!this.ParameterController.IsAvailable)
          return TrendType.None;

        return this.ParameterController.TrendType;
      }
      set
      {
        if (!this.ParameterController.IsAvailable)
          return;

        // Only TrendType is announced here. The read-only state that GetPropertyReadOnly derives
        // for FilterType and IsDifference depends on this value, but no notification is raised for
        // them.
        this.ParameterController.TrendType = value;

        this.NotifyPropertyChanged(nameof(TrendType));
      }
    }

    /// <summary>
    /// Whether the trace shows the parameter's difference from the primary session's.
    /// </summary>
    [LocalizedCategory("PropertyCategoryPostProcessing", typeof(Resources))]
    [Display(Order = 4)]
    public bool IsDifference
    {
      get
      {
        if (!this.ParameterController.IsAvailable)
          return false;

        return this.ParameterController.IsDifference;
      }
      set
      {
        if (!this.ParameterController.IsAvailable)
          return;

        // Changing this flag also changes what GetPropertyReadOnly returns for TrendType and
        // FilterType.
        this.ParameterController.IsDifference = value;

        this.NotifyPropertyChanged(nameof(IsDifference));
      }
    }
    #endregion

    #region Overrides
    /// <summary>
    /// Called when the controller's model raises PropertyChanged. The event is forwarded under the
    /// same name.
    /// </summary>
    protected override void ParameterControllerModelPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
    {
      // The name is passed on unchanged, so a controller change reaches the grid only where the
      // controller's property name matches a property here. For example, a controller "ClipTrace"
      // change refreshes this ClipTrace.
      this.NotifyPropertyChanged(propertyChangedEventArgs.PropertyName);
    }
    #endregion
  }
}
