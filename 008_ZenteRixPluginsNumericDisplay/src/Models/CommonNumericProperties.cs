/*
 * Mutable struct bundling the numeric display settings with the view, handed to
 * INumericDisplayController.Initialise as one argument. As a value type it is copied on every
 * assignment or pass, so later edits to the caller's copy do not reach the controller. The View
 * field is a reference, so all copies still share one view.
 */
using ZenteRix.Api.Core;
using ZenteRix.Plugins.NumericDisplay.Interfaces;
using static ZenteRix.Plugins.NumericDisplay.Models.DisplayOptions;

namespace ZenteRix.Plugins.NumericDisplay.Models
{
    internal struct CommonNumericProperties
    {
        public ParameterTextAlignmentOptions ParametersTextNameAlignment;
        public ParameterTextAlignmentOptions ParametersTextValueAlignment;
        public bool ParametersTextUseSingleColour;
        public bool ParametersTextApplyWarningColourToText;
        public bool ParametersTextApplyCriticalColourToText;
        public bool DisplayBackgroundColourApplyWarningAndCritical;
        public bool ParameterBackgroundColourUseParameterForegroundColour;
        public string ParametersTextSingleColour;
        public string ParametersColourCritical;
        public string ParametersColourWarning;
        public string SelectedItemsBackgroundColour;
        /// <summary>
        /// The background is a platform AtlasColor, unlike the other colours here, which are
        /// strings.
        /// </summary>
        public AtlasColor BackgroundColor;
        public string SelectedItemsForegroundColour;
        public bool SelectedItemsUseParameterForegroundColour;
        public bool ParametersTextShowName;
        public bool ParametersTextShowDescription;
        public bool ParametersTextShowStatusIndicator;
        public bool ParametersTextShowValue;
        public bool ParametersTextShowUnits;
        public bool ParametersTextShowSigns;
        public bool ParametersTextShowCriticalIndicator;
        public bool ParametersTextShowWarningIndicator;
        public bool ParametersTextShowUpIndicator;
        public bool ParametersTextShowDownIndicator;
        public Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions.AutoDataRefreshRatesHz AutoDataRefreshRateHz;

        public bool ParametersValueFormattingShowLeadingHexZeroX;

        /// <summary>
        /// The font family is held by name as a string, unlike the WPF FontFamily in the properties
        /// view model.
        /// </summary>
        public string ParametersTextFontFamily;
        public bool ParametersTextFontUseFixedSize;
        public int ParametersTextFontUserSelectedFixedSize;

        public bool DisplayShowGrid;
        public string DisplayGridColour;
        public int PaddingColumns;
        public System.Windows.Thickness PaddingDisplayBorder;
        public System.Windows.Thickness PaddingDisplayItem;

        /// <summary>
        /// Defaults to null, and nothing in the struct enforces a value.
        /// </summary>
        public INumericDisplayView View;
    }
}
