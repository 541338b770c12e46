namespace ZenteRix.Plugins.SummaryDisplay.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZenteRix.Plugins.SummaryDisplay.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string BrowseText {
            get {
                return ResourceManager.GetString("BrowseText", resourceCulture);
            }
        }
        
        public static string ColumnHeaderLap {
            get {
                return ResourceManager.GetString("ColumnHeaderLap", resourceCulture);
            }
        }
        
        public static string ColumnHeaderLapName {
            get {
                return ResourceManager.GetString("ColumnHeaderLapName", resourceCulture);
            }
        }
        
        public static string ColumnHeaderLapTime {
            get {
                return ResourceManager.GetString("ColumnHeaderLapTime", resourceCulture);
            }
        }
        
        public static string ContextMenuItemAutoResizeColumnsTitle {
            get {
                return ResourceManager.GetString("ContextMenuItemAutoResizeColumnsTitle", resourceCulture);
            }
        }
        
        public static string ContextMenuItemCopyToClipboardTitle {
            get {
                return ResourceManager.GetString("ContextMenuItemCopyToClipboardTitle", resourceCulture);
            }
        }
        
        public static string ContextMenuItemRefreshParameterTitle {
            get {
                return ResourceManager.GetString("ContextMenuItemRefreshParameterTitle", resourceCulture);
            }
        }
        
        public static string ContextMenuItemRefreshTableTitle {
            get {
                return ResourceManager.GetString("ContextMenuItemRefreshTableTitle", resourceCulture);
            }
        }
        
        public static string ContextMenuItemShowAsDataGridTitle {
            get {
                return ResourceManager.GetString("ContextMenuItemShowAsDataGridTitle", resourceCulture);
            }
        }
        
        public static string ContextMenuItemShowAsPlotTitle {
            get {
                return ResourceManager.GetString("ContextMenuItemShowAsPlotTitle", resourceCulture);
            }
        }
        
        public static string ContextMenuItemSnapshotToDataFileTitle {
            get {
                return ResourceManager.GetString("ContextMenuItemSnapshotToDataFileTitle", resourceCulture);
            }
        }
        
        public static string DisplayPropertiesViewName {
            get {
                return ResourceManager.GetString("DisplayPropertiesViewName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyAutomaticSnapshotsDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyAutomaticSnapshotsDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyAutomaticSnapshotsName {
            get {
                return ResourceManager.GetString("DisplayPropertyAutomaticSnapshotsName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyCategoryAppearance {
            get {
                return ResourceManager.GetString("DisplayPropertyCategoryAppearance", resourceCulture);
            }
        }
        
        public static string DisplayPropertyCategoryColumnHeaders {
            get {
                return ResourceManager.GetString("DisplayPropertyCategoryColumnHeaders", resourceCulture);
            }
        }
        
        public static string DisplayPropertyCategoryData {
            get {
                return ResourceManager.GetString("DisplayPropertyCategoryData", resourceCulture);
            }
        }
        
        public static string DisplayPropertyCategoryFonts {
            get {
                return ResourceManager.GetString("DisplayPropertyCategoryFonts", resourceCulture);
            }
        }
        
        public static string DisplayPropertyCategoryGeneral {
            get {
                return ResourceManager.GetString("DisplayPropertyCategoryGeneral", resourceCulture);
            }
        }
        
        public static string DisplayPropertyCategoryGrid {
            get {
                return ResourceManager.GetString("DisplayPropertyCategoryGrid", resourceCulture);
            }
        }
        
        public static string DisplayPropertyCategoryPlotLimits {
            get {
                return ResourceManager.GetString("DisplayPropertyCategoryPlotLimits", resourceCulture);
            }
        }
        
        public static string DisplayPropertyCategoryPlotOptions {
            get {
                return ResourceManager.GetString("DisplayPropertyCategoryPlotOptions", resourceCulture);
            }
        }
        
        public static string DisplayPropertyCategorySnapshot {
            get {
                return ResourceManager.GetString("DisplayPropertyCategorySnapshot", resourceCulture);
            }
        }
        
        public static string DisplayPropertyCategoryVisualisation {
            get {
                return ResourceManager.GetString("DisplayPropertyCategoryVisualisation", resourceCulture);
            }
        }
        
        public static string DisplayPropertyColumnHeaderColourDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyColumnHeaderColourDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyColumnHeaderColourName {
            get {
                return ResourceManager.GetString("DisplayPropertyColumnHeaderColourName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyColumnHeaderHeightDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyColumnHeaderHeightDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyColumnHeaderHeightName {
            get {
                return ResourceManager.GetString("DisplayPropertyColumnHeaderHeightName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyColumnHeaderTextColourDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyColumnHeaderTextColourDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyColumnHeaderTextColourName {
            get {
                return ResourceManager.GetString("DisplayPropertyColumnHeaderTextColourName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyDataAutoRefreshRateHzDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyDataAutoRefreshRateHzDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyDataHideLapsOptionDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyDataHideLapsOptionDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyDataHideLapsOptionName {
            get {
                return ResourceManager.GetString("DisplayPropertyDataHideLapsOptionName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyDateAutoRefreshRateHzName {
            get {
                return ResourceManager.GetString("DisplayPropertyDateAutoRefreshRateHzName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyDefaultRowColourPrimaryDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyDefaultRowColourPrimaryDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyDefaultRowColourPrimaryName {
            get {
                return ResourceManager.GetString("DisplayPropertyDefaultRowColourPrimaryName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyDefaultRowColourSecondaryDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyDefaultRowColourSecondaryDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyDefaultRowColourSecondaryName {
            get {
                return ResourceManager.GetString("DisplayPropertyDefaultRowColourSecondaryName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyDefaultRowTextColourPrimaryDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyDefaultRowTextColourPrimaryDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyDefaultRowTextColourPrimaryName {
            get {
                return ResourceManager.GetString("DisplayPropertyDefaultRowTextColourPrimaryName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyDefaultRowTextColourSecondaryDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyDefaultRowTextColourSecondaryDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyDefaultRowTextColourSecondaryName {
            get {
                return ResourceManager.GetString("DisplayPropertyDefaultRowTextColourSecondaryName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyDisplayBackgroundColourDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyDisplayBackgroundColourDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyDisplayBackgroundColourName {
            get {
                return ResourceManager.GetString("DisplayPropertyDisplayBackgroundColourName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyExportColumnHeadersDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyExportColumnHeadersDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyExportColumnHeadersName {
            get {
                return ResourceManager.GetString("DisplayPropertyExportColumnHeadersName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyGridColourDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyGridColourDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyGridColourName {
            get {
                return ResourceManager.GetString("DisplayPropertyGridColourName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyGridTextFontFamilyDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyGridTextFontFamilyDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyGridTextFontFamilyName {
            get {
                return ResourceManager.GetString("DisplayPropertyGridTextFontFamilyName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyGridTextFontSizeDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyGridTextFontSizeDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyGridTextFontSizeName {
            get {
                return ResourceManager.GetString("DisplayPropertyGridTextFontSizeName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyIncludeHiddenColumnsDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyIncludeHiddenColumnsDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyIncludeHiddenColumnsName {
            get {
                return ResourceManager.GetString("DisplayPropertyIncludeHiddenColumnsName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyNewLapRefreshDelayDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyNewLapRefreshDelayDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyNewLapRefreshDelayName {
            get {
                return ResourceManager.GetString("DisplayPropertyNewLapRefreshDelayName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotLimitsCriticalHighlightBorderWidthDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotLimitsCriticalHighlightBorderWidthDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotLimitsCriticalHighlightBorderWidthName {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotLimitsCriticalHighlightBorderWidthName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotLimitsCriticalHighlightColorDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotLimitsCriticalHighlightColorDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotLimitsCriticalHighlightColorName {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotLimitsCriticalHighlightColorName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotLimitsCriticalHighlightGapWidthDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotLimitsCriticalHighlightGapWidthDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotLimitsCriticalHighlightGapWidthName {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotLimitsCriticalHighlightGapWidthName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotLimitsHighlightCriticalPointsDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotLimitsHighlightCriticalPointsDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotLimitsHighlightCriticalPointsName {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotLimitsHighlightCriticalPointsName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotLimitsHighlightWarningPointsDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotLimitsHighlightWarningPointsDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotLimitsHighlightWarningPointsName {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotLimitsHighlightWarningPointsName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotLimitsShowCriticalLimitLinesDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotLimitsShowCriticalLimitLinesDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotLimitsShowCriticalLimitLinesName {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotLimitsShowCriticalLimitLinesName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotLimitsShowWarningLimitLinesDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotLimitsShowWarningLimitLinesDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotLimitsShowWarningLimitLinesName {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotLimitsShowWarningLimitLinesName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotLimitsWarningHighlightBorderWidthDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotLimitsWarningHighlightBorderWidthDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotLimitsWarningHighlightBorderWidthName {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotLimitsWarningHighlightBorderWidthName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotLimitsWarningHighlightColorDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotLimitsWarningHighlightColorDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotLimitsWarningHighlightColorName {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotLimitsWarningHighlightColorName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotLimitsWarningHighlightGapWidthDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotLimitsWarningHighlightGapWidthDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotLimitsWarningHighlightGapWidthName {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotLimitsWarningHighlightGapWidthName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsAutoSetSharedYAxisDisplayRangeDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsAutoSetSharedYAxisDisplayRangeDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsAutoSetSharedYAxisDisplayRangeName {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsAutoSetSharedYAxisDisplayRangeName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsAxisColorDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsAxisColorDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsAxisColorName {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsAxisColorName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsFixedLapCountDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsFixedLapCountDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsFixedLapCountName {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsFixedLapCountName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsGridColorDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsGridColorDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsGridColorName {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsGridColorName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsLapCountDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsLapCountDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsLapCountName {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsLapCountName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsLegendPositionDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsLegendPositionDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsLegendPositionName {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsLegendPositionName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsPointMarkerSizeDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsPointMarkerSizeDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsPointMarkerSizeName {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsPointMarkerSizeName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsSharedYAxisDisplayMaximumDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsSharedYAxisDisplayMaximumDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsSharedYAxisDisplayMaximumName {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsSharedYAxisDisplayMaximumName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsSharedYAxisDisplayMinimumDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsSharedYAxisDisplayMinimumDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsSharedYAxisDisplayMinimumName {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsSharedYAxisDisplayMinimumName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsShareYAxisDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsShareYAxisDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsShareYAxisName {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsShareYAxisName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsShowLegendDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsShowLegendDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsShowLegendName {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsShowLegendName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsShowPointMarkersDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsShowPointMarkersDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsShowPointMarkersName {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsShowPointMarkersName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsShowSeriesNameInTooltipDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsShowSeriesNameInTooltipDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsShowSeriesNameInTooltipName {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsShowSeriesNameInTooltipName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsShowTooltipLineDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsShowTooltipLineDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsShowTooltipLineName {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsShowTooltipLineName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsShowTooltipModeDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsShowTooltipModeDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsShowTooltipModeName {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsShowTooltipModeName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsShowYAxisDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsShowYAxisDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyPlotOptionsShowYAxisName {
            get {
                return ResourceManager.GetString("DisplayPropertyPlotOptionsShowYAxisName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyRowHeightDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyRowHeightDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyRowHeightName {
            get {
                return ResourceManager.GetString("DisplayPropertyRowHeightName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyShowAsPlotDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyShowAsPlotDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyShowAsPlotName {
            get {
                return ResourceManager.GetString("DisplayPropertyShowAsPlotName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyShowGridDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyShowGridDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyShowGridName {
            get {
                return ResourceManager.GetString("DisplayPropertyShowGridName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyShowLapNameDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyShowLapNameDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyShowLapNameName {
            get {
                return ResourceManager.GetString("DisplayPropertyShowLapNameName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyShowLapNumberDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyShowLapNumberDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyShowLapNumberName {
            get {
                return ResourceManager.GetString("DisplayPropertyShowLapNumberName", resourceCulture);
            }
        }
        
        public static string DisplayPropertyShowLapTimeDescription {
            get {
                return ResourceManager.GetString("DisplayPropertyShowLapTimeDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertyShowLapTimeName {
            get {
                return ResourceManager.GetString("DisplayPropertyShowLapTimeName", resourceCulture);
            }
        }
        
        public static string DisplayPropertySnapshotExportTypeDescription {
            get {
                return ResourceManager.GetString("DisplayPropertySnapshotExportTypeDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertySnapshotExportTypeName {
            get {
                return ResourceManager.GetString("DisplayPropertySnapshotExportTypeName", resourceCulture);
            }
        }
        
        public static string DisplayPropertySnapshotFileFormatDescription {
            get {
                return ResourceManager.GetString("DisplayPropertySnapshotFileFormatDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertySnapshotFileFormatName {
            get {
                return ResourceManager.GetString("DisplayPropertySnapshotFileFormatName", resourceCulture);
            }
        }
        
        public static string DisplayPropertySnapshotFilenameDescription {
            get {
                return ResourceManager.GetString("DisplayPropertySnapshotFilenameDescription", resourceCulture);
            }
        }
        
        public static string DisplayPropertySnapshotFilenameName {
            get {
                return ResourceManager.GetString("DisplayPropertySnapshotFilenameName", resourceCulture);
            }
        }
        
        public static string ParameterPropertiesViewName {
            get {
                return ResourceManager.GetString("ParameterPropertiesViewName", resourceCulture);
            }
        }
        
        public static string ParameterPropertyCategoryDisplayOptions {
            get {
                return ResourceManager.GetString("ParameterPropertyCategoryDisplayOptions", resourceCulture);
            }
        }
        
        public static string ParameterPropertyCategoryShading {
            get {
                return ResourceManager.GetString("ParameterPropertyCategoryShading", resourceCulture);
            }
        }
        
        public static string ParameterPropertyShadingPrimaryColorName {
            get {
                return ResourceManager.GetString("ParameterPropertyShadingPrimaryColorName", resourceCulture);
            }
        }
        
        public static string ParameterPropertyShadingPrimaryColourDescription {
            get {
                return ResourceManager.GetString("ParameterPropertyShadingPrimaryColourDescription", resourceCulture);
            }
        }
        
        public static string ParameterPropertyShadingSecondaryColorName {
            get {
                return ResourceManager.GetString("ParameterPropertyShadingSecondaryColorName", resourceCulture);
            }
        }
        
        public static string ParameterPropertyShadingSecondaryColourDescription {
            get {
                return ResourceManager.GetString("ParameterPropertyShadingSecondaryColourDescription", resourceCulture);
            }
        }
        
        public static string ParameterPropertyShowShadingDescription {
            get {
                return ResourceManager.GetString("ParameterPropertyShowShadingDescription", resourceCulture);
            }
        }
        
        public static string ParameterPropertyShowShadingName {
            get {
                return ResourceManager.GetString("ParameterPropertyShowShadingName", resourceCulture);
            }
        }
        
        public static string ParameterPropertyStatisticsOptionsDescription {
            get {
                return ResourceManager.GetString("ParameterPropertyStatisticsOptionsDescription", resourceCulture);
            }
        }
        
        public static string ParameterPropertyStatisticsOptionsName {
            get {
                return ResourceManager.GetString("ParameterPropertyStatisticsOptionsName", resourceCulture);
            }
        }
        
        public static string ParameterPropertyWeightedStatisticsDescription {
            get {
                return ResourceManager.GetString("ParameterPropertyWeightedStatisticsDescription", resourceCulture);
            }
        }
        
        public static string ParameterPropertyWeightedStatisticsName {
            get {
                return ResourceManager.GetString("ParameterPropertyWeightedStatisticsName", resourceCulture);
            }
        }
        
        public static string SnapshotsDirectoryText {
            get {
                return ResourceManager.GetString("SnapshotsDirectoryText", resourceCulture);
            }
        }
        
        public static string TextCreatedNewSnapshotFileWithPadding {
            get {
                return ResourceManager.GetString("TextCreatedNewSnapshotFileWithPadding", resourceCulture);
            }
        }
        
        public static string TextCreatedNewSnapshotImageWithPadding {
            get {
                return ResourceManager.GetString("TextCreatedNewSnapshotImageWithPadding", resourceCulture);
            }
        }
        
        public static string TextDataCopiedToClipboard {
            get {
                return ResourceManager.GetString("TextDataCopiedToClipboard", resourceCulture);
            }
        }
        
        public static string TextDisplayType {
            get {
                return ResourceManager.GetString("TextDisplayType", resourceCulture);
            }
        }
        
        public static string TextErrorGeneratingSnapshotFileWithPadding {
            get {
                return ResourceManager.GetString("TextErrorGeneratingSnapshotFileWithPadding", resourceCulture);
            }
        }
        
        public static string TextErrorGeneratingSnapshotImageWithPadding {
            get {
                return ResourceManager.GetString("TextErrorGeneratingSnapshotImageWithPadding", resourceCulture);
            }
        }
        
        public static string TextExceptionWithPadding {
            get {
                return ResourceManager.GetString("TextExceptionWithPadding", resourceCulture);
            }
        }
        
        public static string TextInvalidDirectory {
            get {
                return ResourceManager.GetString("TextInvalidDirectory", resourceCulture);
            }
        }
        
        public static string TextSeeLogFileForMoreDetails {
            get {
                return ResourceManager.GetString("TextSeeLogFileForMoreDetails", resourceCulture);
            }
        }
        
        public static string XAxisTitle {
            get {
                return ResourceManager.GetString("XAxisTitle", resourceCulture);
            }
        }
    }
}
