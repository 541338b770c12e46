using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Models;

namespace ZenteRix.Plugins.Dashboard.Viewer.Models
{
    /// <summary>
    /// Models a dashboard parameter.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [DebuggerDisplay("{Identifier}")]
    internal class DashboardParameter : IDashboardParameter
    {
        /// <summary>
        /// Gets or sets the const icon index.
        /// </summary>
        public int ConstIconIndex { get; set; }
        /// <summary>
        /// Gets or sets the decimal places.
        /// </summary>
        public int DecimalPlaces { get; set; }
        /// <summary>
        /// Gets or sets whether or not to display this parameter as a date and time.
        /// </summary>
        public bool DisplayAsDate { get; set; }
        /// <summary>
        /// Gets or sets whether or not to display this parameter in binary.
        /// </summary>
        public bool DisplayBinary { get; set; }
        /// <summary>
        /// Gets or sets whether or not to display this parameter in hex.
        /// </summary>
        public bool DisplayHex { get; set; }
        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// Gets or sets the down value icon index.
        /// </summary>
        public int DownValueIconIndex { get; set; }
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        public string Identifier { get; set; }
        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// Gets or sets the in range color.
        /// </summary>
        public string InRangeColor { get; set; }
        /// <summary>
        /// Gets or sets the in range icon index.
        /// </summary>
        public int InRangeIconIndex { get; set; }
        /// <summary>
        /// Gets or sets whether or not the parameter is a link parameter.
        /// </summary>
        public bool IsLinkParameter { get; set; }
        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        public Guid Key { get; set; }
        /// <summary>
        /// Gets or sets the lookup key.
        /// </summary>
        public string LookupKey { get; set; }
        /// <summary>
        /// Gets or sets the max error color.
        /// </summary>
        public string MaxErrorColor { get; set; }
        /// <summary>
        /// Gets or sets the max error icon index.
        /// </summary>
        public int MaxErrorIconIndex { get; set; }
        /// <summary>
        /// Gets or sets the max in range value.
        /// </summary>
        public double MaxInRangeValue { get; set; }
        /// <summary>
        /// Gets or sets the max warn color.
        /// </summary>
        public string MaxWarnColor { get; set; }
        /// <summary>
        /// Gets or sets the max warn icon index.
        /// </summary>
        public int MaxWarnIconIndex { get; set; }
        /// <summary>
        /// Gets or sets the max warn value.
        /// </summary>
        public double MaxWarnValue { get; set; }
        /// <summary>
        /// Gets or sets the min error color.
        /// </summary>
        public string MinErrorColor { get; set; }
        /// <summary>
        /// Gets or sets the min error icon index.
        /// </summary>
        public int MinErrorIconIndex { get; set; }
        /// <summary>
        /// Gets or sets the min in range value.
        /// </summary>
        public double MinInRangeValue { get; set; }
        /// <summary>
        /// Gets or sets the min warn color.
        /// </summary>
        public string MinWarnColor { get; set; }
        /// <summary>
        /// Gets or sets the min warn icon index.
        /// </summary>
        public int MinWarnIconIndex { get; set; }
        /// <summary>
        /// Gets or sets the min warn value.
        /// </summary>
        public double MinWarnValue { get; set; }
        /// <summary>
        /// Gets or sets the parameter grey out time.
        /// </summary>
        public int ParameterGreyOutTime { get; set; }
        /// <summary>
        /// Gets or sets whether or not to show the tooltip.
        /// </summary>
        public bool ShowTooltip { get; set; }
        /// <summary>
        /// Gets or sets the units.
        /// </summary>
        public string Units { get; set; }
        /// <summary>
        /// Gets or sets the up value icon index.
        /// </summary>
        public int UpValueIconIndex { get; set; }
        /// <summary>
        /// Gets or sets the use conversion.
        /// </summary>
        public bool UseConversion { get; set; }
        /// <summary>
        /// Gets or sets the value multiplier.
        /// </summary>
        public double ValueMultiplier { get; set; }
        /// <summary>
        /// Gets or sets the width (relative, is scaled).
        /// </summary>
        public double Width { get; set; }
    }
}
