/*
 * Per-parameter column settings for a dashboard. They cover identity (key, identifier, lookup key,
 * display name) and formatting (decimal places, units, date, hex or binary display, multiplier,
 * conversion flag, width, tooltip). They also set threshold banding, where the minimum and maximum
 * warn and error levels and the in-range band each carry a color string and an icon index.
 * Separate icon indexes exist for up, down and constant values.
 */
using System;
using System.ComponentModel;

using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels
{
    internal interface IDashboardParameterViewModel : IViewModel, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Every icon index here is a plain int, the same type
        /// IDashboardIconService.GetIconForIndex takes.
        /// </summary>
        int ConstIconIndex { get; set; }
        int DecimalPlaces { get; set; }
        bool DisplayAsDate { get; set; }
        bool DisplayBinary { get; set; }
        bool DisplayHex { get; set; }
        string DisplayName { get; set; }
        int DownValueIconIndex { get; set; }
        int Index { get; set; }
        string InRangeColor { get; set; }
        int InRangeIconIndex { get; set; }
        bool IsLinkParameter { get; set; }
        Guid Key { get; set; }
        string LookupKey { get; set; }
        string MaxErrorColor { get; set; }
        int MaxErrorIconIndex { get; set; }
        double MaxInRangeValue { get; set; }
        string MaxWarnColor { get; set; }
        int MaxWarnIconIndex { get; set; }
        double MaxWarnValue { get; set; }
        string MinErrorColor { get; set; }
        int MinErrorIconIndex { get; set; }
        double MinInRangeValue { get; set; }
        string MinWarnColor { get; set; }
        int MinWarnIconIndex { get; set; }
        double MinWarnValue { get; set; }
        int ParameterGreyOutTime { get; set; }
        string ParameterIdentifier { get; set; }
        bool ShowTooltip { get; set; }
        string Units { get; set; }
        int UpValueIconIndex { get; set; }
        bool UseConversion { get; set; }
        double ValueMultiplier { get; set; }
        double Width { get; set; }
    }
}
