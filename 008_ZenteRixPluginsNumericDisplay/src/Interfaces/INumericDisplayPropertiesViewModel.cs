/*
 * Extends the shared display properties view model with the numeric display's editable settings.
 * These cover name and value alignment, text, selection, range and grid colours, which columns and
 * indicators appear, font, and padding. Colours and font family are WPF types here.
 * INumericDisplayViewModel and CommonNumericProperties hold the same settings as strings.
 */
using ZenteRix.Api.Presentation.Displays;
using static ZenteRix.Plugins.NumericDisplay.Models.DisplayOptions;

namespace ZenteRix.Plugins.NumericDisplay.Interfaces
{
    internal interface INumericDisplayPropertiesViewModel : IDisplayPropertiesViewModel
    {
        ParameterTextAlignmentOptions ParametersTextNameAlignment { get; set; }
        ParameterTextAlignmentOptions ParametersTextValueAlignment { get; set; }

        /// <summary>
        /// The two background flags that INumericDisplayViewModel adds next to these text-colour
        /// flags have no counterpart in this interface.
        /// </summary>
        bool ParametersTextUseSingleColour { get; set; }
        bool ParametersTextApplyWarningColourToText { get; set; }
        bool ParametersTextApplyCriticalColourToText { get; set; }

        System.Windows.Media.Color ParametersTextSingleColour { get; set; }

        System.Windows.Media.Color SelectedItemsBackgroundColour { get; set; }
        bool SelectedItemsUseParameterForegroundColour { get; set; }
        System.Windows.Media.Color SelectedItemsForegroundColour { get; set; }

        System.Windows.Media.Color ParametersColourCritical { get; set; }
        System.Windows.Media.Color ParametersColourWarning { get; set; }

        bool ParametersTextShowName { get; set; }
        bool ParametersTextShowDescription { get; set; }
        bool ParametersTextShowStatusIndicator { get; set; }
        bool ParametersTextShowValue { get; set; }
        bool ParametersTextShowUnits { get; set; }
        bool ParametersTextShowSigns { get; set; }
        bool ParametersTextShowCriticalIndicator { get; set; }
        bool ParametersTextShowWarningIndicator { get; set; }
        bool ParametersTextShowUpIndicator { get; set; }
        bool ParametersTextShowDownIndicator { get; set; }
        /// <summary>
        /// The refresh rate uses the platform's shared option enum, not a plugin-defined type.
        /// </summary>
        Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions.AutoDataRefreshRatesHz AutoDataRefreshRateHz { get; set; }

        bool ParametersValueFormattingShowLeadingHexZeroX { get; set; }

        /// <summary>
        /// System.Windows.Media.FontFamily here is converted to a string name wherever it is copied
        /// into CommonNumericProperties or DisplayProperties.
        /// </summary>
        System.Windows.Media.FontFamily ParametersTextFontFamily { get; set; }
        bool ParametersTextFontUseFixedSize { get; set; }
        int ParametersTextFontUserSelectedFixedSize { get; set; }

        bool DisplayShowGrid { get; set; }
        System.Windows.Media.Color DisplayGridColour { get; set; }
        /// <summary>
        /// Column padding is a single int, whereas border and item padding are Thickness values
        /// with four separate sides.
        /// </summary>
        int PaddingColumns { get; set; }
        System.Windows.Thickness PaddingDisplayBorder { get; set; }
        System.Windows.Thickness PaddingDisplayItem  { get; set; }
    }
}
