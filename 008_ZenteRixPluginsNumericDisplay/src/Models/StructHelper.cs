/*
 * Plain data structs shared by the display's helpers, view and control. They cover per-parameter
 * display items, display properties, click arguments, longest strings, and cell, grid and column
 * sizing. All are mutable value types with public fields, so every assignment, pass or dictionary
 * read copies them. To change an item in a Dictionary<Guid, ParameterDisplayItem>, read it, modify
 * the copy and store it back under the same key.
 */
using System;
using System.Drawing;
using System.Windows.Media;
using ZenteRix.Api.Model;
using static ZenteRix.Plugins.NumericDisplay.Models.DisplayOptions;
using System.Windows;
using ZenteRix.Api.Core;
using ZenteRix.Api.Presentation.CommonDisplayProperties;

namespace ZenteRix.Plugins.NumericDisplay.Models
{
    public static class StructHelper
    {
        internal struct CellSizingData
        {
            public float FontSize;
            public int RowHeight;
            public int RowWidth;
        }

        /// <summary>
        /// One click on an item: its instance identifier, the modifier keys held, and whether it
        /// was a double click.
        /// </summary>
        public struct ClickArgs
        {
            public Guid InstanceIdentifier;
            public bool CtrlKeyPressed;
            public bool DoubleClick;
            public bool ShiftKeyPressed;
        }

        /// <summary>
        /// One width per text column: the four columns in LargestStrings plus a sample status
        /// column.
        /// </summary>
        internal struct ColumnWidths
        {
            public int DisplayNameWidth;
            public int DisplayDescriptionWidth;
            public int DisplaySampleStatusWidth;
            public int DisplayValueWidth;
            public int DisplayUnitsWidth;
        }

        /// <summary>
        /// Flattened settings sent to the view and control. Field names differ from
        /// CommonNumericProperties, for example UseSingleTextColour and FixedFontSize, and colours
        /// and font are strings. It adds primary and secondary background colours that
        /// CommonNumericProperties lacks and drops the refresh rate and hex prefix options.
        /// </summary>
        public struct DisplayProperties
        {
            public ParameterTextAlignmentOptions NameAlignment;
            public ParameterTextAlignmentOptions ValueAlignment;
            public string BackgroundColour;
            public string BackgroundColourPrimary;
            public string BackgroundColourSecondary;
            public bool BackgroundColourApplyCriticalWarning;
            public bool BackgroundColourUseParameterColour;
            public bool UseSingleTextColour;
            public bool UseWarningTextColour;
            public bool UseCriticalTextColour;
            public string ParametersTextSingleColour;
            public string ColourCritical;
            public string ColourWarning;
            public string SelectedItemsBackgroundColour;

            public string SelectedItemsForegroundColour;
            public bool SelectedItemsUseParameterForegroundColour;
            public bool ShowName;
            public bool ShowDescription;
            public bool ShowStatusIndicator;
            public bool ShowValue;
            public bool ShowUnits;
            public bool ShowCriticalIndicator;
            public bool ShowWarningIndicator;
            public bool ShowUpIndicator;
            public bool ShowDownIndicator;
            public string TextFontFamily;
            public bool UseFixedSizeFont;
            public int FixedFontSize;
            public bool DisplayShowGrid;
            public string DisplayGridColour;
            public int PaddingColumns;
            public Thickness PaddingDisplayBorder;
            public Thickness PaddingDisplayItem;
        }

        /// <summary>
        /// Repeats the CellSizingData fields and adds column and row counts.
        /// </summary>
        internal struct GridSizingData
        {
            public float FontSize;
            public int RowHeight;
            public int RowWidth;
            public int ColumnCount;
            public int RowCount;
        }

        /// <summary>
        /// The longest text per column, passed on through UpdateLongestStrings on both the view and
        /// the control.
        /// </summary>
        public struct LargestStrings
        {
            public string DisplayName;
            public string DisplayDescription;
            public string DisplayValue;
            public string DisplayUnits;
        }

        /// <summary>
        /// One row of the display. Each text field sits beside separate Length and Width fields
        /// that are plain values, so changing a string leaves its length and width stale until they
        /// are also set.
        /// </summary>
        public struct ParameterDisplayItem
        {
            public bool CurrentValueIsAboveLast;
            public bool CurrentValueIsBelowLast;
            public string DisplayName;
            public int DisplayNameLength;
            public double DisplayNameWidth;
            public string DisplayDescription;
            public int DisplayDescriptionLength;
            public double DisplayDescriptionWidth;
            public string DisplayValueMaximum;
            public double DisplayValueMaximumWidth;
            public string DisplayUnits;
            public int DisplayUnitsLength;
            public double DisplayUnitsWidth;
            /// <summary>
            /// Colour is held as an int, unlike the string colours in DisplayProperties.
            /// </summary>
            public int DisplayColour;
            public string FormattedValue;
            public int FormattedValueLength;
            public string Identifier;
            public Guid InstanceIdentifier;
            public bool IsInCriticalRange;
            public bool IsInWarningRange;
            public bool IsSelected;
            public Guid ParentInstanceIdentifier;
            public double SampleValue;
            public string SampleStatusIndicator;
            public int SampleStatusIndicatorLength;
            public ParameterSetModel ParameterSetModel;
        }
    }
}
