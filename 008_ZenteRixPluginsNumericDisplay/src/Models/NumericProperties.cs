/*
 * Presents one INumericProperties surface whose display options live in a swappable
 * CommonNumericProperties model, while the command call goes to another INumericProperties. Every
 * property getter and setter reads or writes the member of the same name on model.
 * UpdateProperties must therefore be called before any property is used. Calling it again sends
 * all later reads and writes to the new model without copying values across.
 * ShowSelectedParameterProperties is the one member routed to the wrapped properties object
 * instead of the model.
 */
using ZenteRix.Api.Core;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.CommonDisplayProperties;
using ZenteRix.Plugins.NumericDisplay.Interfaces;

namespace ZenteRix.Plugins.NumericDisplay.Models
{
    /// <summary>
    /// Will expose both CommonNumeric and DisplayProperty.
    /// </summary>
    internal sealed class NumericProperties : INumericProperties
    {
        /// <summary>
        /// The wrapped implementation is used only to forward ShowSelectedParameterProperties. Its
        /// property values are never read through this wrapper.
        /// </summary>
        private readonly INumericProperties properties;
        /// <summary>
        /// The current backing model. The constructor does not set it; only UpdateProperties
        /// replaces it, and every forwarding property depends on it.
        /// </summary>
        private CommonNumericProperties model;

        /// <summary>
        /// Takes the object that owns the command behaviour. The model has to be supplied
        /// afterwards through UpdateProperties.
        /// </summary>
        public NumericProperties(INumericProperties viewModelProperties)
        {
            properties = viewModelProperties;
        }

        /// <summary>
        /// Name alignment and value alignment are stored as two separate model settings, so
        /// changing one leaves the other as it is.
        /// </summary>
        public DisplayOptions.ParameterTextAlignmentOptions ParametersTextNameAlignment
        {
            get => model.ParametersTextNameAlignment; set => model.ParametersTextNameAlignment = value;
        }

        public DisplayOptions.ParameterTextAlignmentOptions ParametersTextValueAlignment
        {
            get => model.ParametersTextValueAlignment; set => model.ParametersTextValueAlignment = value;
        }

        public bool ParametersTextUseSingleColour
        {
            get => model.ParametersTextUseSingleColour; set => model.ParametersTextUseSingleColour = value;
        }

        /// <summary>
        /// The warning and critical text colour switches are separate flags. This wrapper adds no
        /// rule tying them to each other or to ParametersTextUseSingleColour.
        /// </summary>
        public bool ParametersTextApplyWarningColourToText
        {
            get => model.ParametersTextApplyWarningColourToText; set => model.ParametersTextApplyWarningColourToText = value;
        }

        public bool ParametersTextApplyCriticalColourToText
        {
            get => model.ParametersTextApplyCriticalColourToText; set => model.ParametersTextApplyCriticalColourToText = value;
        }

        public bool DisplayBackgroundColourApplyWarningAndCritical
        {
            get => model.DisplayBackgroundColourApplyWarningAndCritical; set => model.DisplayBackgroundColourApplyWarningAndCritical = value;
        }

        public bool ParameterBackgroundColourUseParameterForegroundColour
        {
            get => model.ParameterBackgroundColourUseParameterForegroundColour; set => model.ParameterBackgroundColourUseParameterForegroundColour = value;
        }

        /// <summary>
        /// Colour settings are held as strings and passed through unchanged, with no parsing or
        /// validation at this layer.
        /// </summary>
        public string ParametersTextSingleColour
        {
            get => model.ParametersTextSingleColour; set => model.ParametersTextSingleColour = value;
        }

        public string ParametersColourCritical
        {
            get => model.ParametersColourCritical; set => model.ParametersColourCritical = value;
        }

        public string ParametersColourWarning
        {
            get => model.ParametersColourWarning; set => model.ParametersColourWarning = value;
        }

        public string SelectedItemsBackgroundColour
        {
            get => model.SelectedItemsBackgroundColour; set => model.SelectedItemsBackgroundColour = value;
        }

        /// <summary>
        /// Unlike the other colour settings, the background colour uses a structured colour type
        /// rather than a string, and it is still written straight to the model.
        /// </summary>
        public AtlasColor BackgroundColor
        {
            get => model.BackgroundColor; set => model.BackgroundColor = value;
        }

        public string SelectedItemsForegroundColour
        {
            get => model.SelectedItemsForegroundColour; set => model.SelectedItemsForegroundColour = value;
        }

        public bool SelectedItemsUseParameterForegroundColour
        {
            get => model.SelectedItemsUseParameterForegroundColour; set => model.SelectedItemsUseParameterForegroundColour = value;
        }

        public bool ParametersTextShowName
        {
            get => model.ParametersTextShowName; set => model.ParametersTextShowName = value;
        }

        public bool ParametersTextShowDescription
        {
            get => model.ParametersTextShowDescription; set => model.ParametersTextShowDescription = value;
        }

        public bool ParametersTextShowStatusIndicator
        {
            get => model.ParametersTextShowStatusIndicator; set => model.ParametersTextShowStatusIndicator = value;
        }

        public bool ParametersTextShowValue
        {
            get => model.ParametersTextShowValue; set => model.ParametersTextShowValue = value;
        }

        public bool ParametersTextShowUnits
        {
            get => model.ParametersTextShowUnits; set => model.ParametersTextShowUnits = value;
        }

        public bool ParametersTextShowSigns
        {
            get => model.ParametersTextShowSigns; set => model.ParametersTextShowSigns = value;
        }

        public bool ParametersTextShowCriticalIndicator
        {
            get => model.ParametersTextShowCriticalIndicator; set => model.ParametersTextShowCriticalIndicator = value;
        }

        public bool ParametersTextShowWarningIndicator
        {
            get => model.ParametersTextShowWarningIndicator; set => model.ParametersTextShowWarningIndicator = value;
        }

        public bool ParametersTextShowUpIndicator
        {
            get => model.ParametersTextShowUpIndicator; set => model.ParametersTextShowUpIndicator = value;
        }

        public bool ParametersTextShowDownIndicator
        {
            get => model.ParametersTextShowDownIndicator; set => model.ParametersTextShowDownIndicator = value;
        }

        /// <summary>
        /// The refresh rate is one of the enum values from the common display property options and
        /// is stored exactly as given.
        /// </summary>
        public Api.Presentation.CommonDisplayProperties.DisplayPropertyOptions.AutoDataRefreshRatesHz AutoDataRefreshRateHz
        {
            get => model.AutoDataRefreshRateHz; set => model.AutoDataRefreshRateHz = value;
        }

        public bool ParametersValueFormattingShowLeadingHexZeroX
        {
            get => model.ParametersValueFormattingShowLeadingHexZeroX; set => model.ParametersValueFormattingShowLeadingHexZeroX = value;
        }

        public string ParametersTextFontFamily
        {
            get => model.ParametersTextFontFamily; set => model.ParametersTextFontFamily = value;
        }

        public bool ParametersTextFontUseFixedSize
        {
            get => model.ParametersTextFontUseFixedSize; set => model.ParametersTextFontUseFixedSize = value;
        }

        /// <summary>
        /// The fixed font size is stored as given, with no range check here, whether or not
        /// ParametersTextFontUseFixedSize is set.
        /// </summary>
        public int ParametersTextFontUserSelectedFixedSize
        {
            get => model.ParametersTextFontUserSelectedFixedSize; set => model.ParametersTextFontUserSelectedFixedSize = value;
        }

        public bool DisplayShowGrid
        {
            get => model.DisplayShowGrid; set => model.DisplayShowGrid = value;
        }

        public string DisplayGridColour
        {
            get => model.DisplayGridColour; set => model.DisplayGridColour = value;
        }

        /// <summary>
        /// Delegates to the wrapped properties object and never touches model, so this call works
        /// even before UpdateProperties has supplied a model.
        /// </summary>
        public void ShowSelectedParameterProperties()
        {
            properties.ShowSelectedParameterProperties();
        }

        public int PaddingColumns { get => model.PaddingColumns; set => model.PaddingColumns = value; }
        public System.Windows.Thickness PaddingDisplayBorder { get => model.PaddingDisplayBorder; set => model.PaddingDisplayBorder = value; }
        public System.Windows.Thickness PaddingDisplayItem { get => model.PaddingDisplayItem; set => model.PaddingDisplayItem = value; }
        /// <summary>
        /// View is kept on the model as well, so swapping the model through UpdateProperties also
        /// changes which view this property returns.
        /// </summary>
        public INumericDisplayView View { get => model.View; set => model.View = value; }

        /// <summary>
        /// Retrievies the latest reference to the model.
        /// </summary>
        /// <param name="commonNumericProperties"></param>
        internal void UpdateProperties(CommonNumericProperties commonNumericProperties)
        {
            // Only the reference is replaced. Values set through this wrapper on the previous
            // model stay on that model and are not carried over.
            model = commonNumericProperties;
        }
    }
}
