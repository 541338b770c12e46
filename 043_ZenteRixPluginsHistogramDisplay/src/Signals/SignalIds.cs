/*
 * Holds the fixed GUIDs that the signal types report as their SignalId. Some signal classes
 * compute the id on each read and others store it once per instance, but all of them read these
 * fields. Changing a value here therefore changes the id of every instance of that signal.
 */
using System;

namespace ZenteRix.Plugins.HistogramDisplay.Signals
{
    internal static class SignalIds
    {
        /// <summary>
        /// These are static readonly rather than const because a Guid cannot be a compile-time
        /// constant; each value is parsed once from its braced string before first use.
        /// </summary>
        public static readonly Guid RenderHistogramsCompletedId = new("{32E7D293-A267-417E-AEBB-19938E868042}");
        public static readonly Guid RequestDataRefreshId = new ("{A673609A-1596-492C-AC34-9DDB046EFF1E}");
        public static readonly Guid UpdateFrequencyHertzChangedId = new ("{02A86173-D6F1-49BC-B1F1-BE5C06261C37}");
        public static readonly Guid DataRefreshCompletedId = new ("{633AFCB9-854B-4D6B-8D89-51565C812A52}");
        public static readonly Guid ClearRequestsId = new ("{ADF46ED7-4229-47E2-B4B0-F53C9DB58E10}");
        public static readonly Guid RefreshHistogramId = new ("{F2CB484E-6E48-4F28-8639-04F08E6F8EBF}");
        public static readonly Guid RefreshHistogramCompletedId = new ("{F5576328-5EB4-4D9F-B185-53733F27C35D}");
        public static readonly Guid UpdateDisplayRangeId = new ("{95082804-2E65-478A-A49E-5B4A7BA19DDD}");
        public static readonly Guid UpdateBinsCountId = new ("{CB69D1C4-504B-4A0D-844B-85DAD0D16CAF}");
        /// <summary>
        /// The UpdateXAxisMappingInstance signal reports this id, even though the name differs.
        /// </summary>
        public static readonly Guid UpdateGenericXAxisAdapterId = new ("{6279AA92-E636-4373-9865-569AA4BEF884}");
        /// <summary>
        /// Several ids here differ from a neighbour in only a few hex digits. Any new or edited id
        /// must stay distinct from every other one, or two signal kinds would share an id.
        /// </summary>
        public static readonly Guid SeriesColorChangedId = new ("{1279AA92-E636-4373-9865-569AA4BEF884}");
        public static readonly Guid AutoSetYAxisMaximumId = new ("{1379AA92-E636-4373-9865-569AA4BEF884}");
        public static readonly Guid HistogramDisplayModeChangedId = new ("{1379AA92-E636-4373-0123-569AA4BEF884}");
        public static readonly Guid ShowYAxisAsPercentageId = new ("{1379CC92-E636-4373-0123-569AA4BEF884}");
        public static readonly Guid YAxisMaximumChangedId = new ("{1379CC92-E636-4373-0121-569AA4BEF884}");
        public static readonly Guid LabelFormatChangedId = new ("{BEEFCC92-E636-4373-0121-569AA4BEF884}");
        public static readonly Guid CreateHistogramRequestedId = new ("{DEADBEEF-E636-4373-0121-569AA4BEF884}");
        public static readonly Guid RemoveHistogramRequestedId = new ("{DEADBEEF-2636-4373-0121-569AA4BEF884}");
        public static readonly Guid EnableHistogramRequestedId = new ("{4E9E5A68-300E-412A-BD3D-1CBDFEE5C12E}");
        public static readonly Guid UpdateColorsRequestedId = new ("{05B8C90E-3690-4429-870F-87CD76F05891}");
        public static readonly Guid ShowFirstAndLastXAxisValuesId = new ("{78E2AB37-BC45-42F3-853A-41873350745F}");
        public static readonly Guid UpdateBinsToLabelsRatioId = new ("{AAF638B3-1118-498B-8820-E2F2CA45CF28}");
        public static readonly Guid FormatStringChangedId = new ("{9B9EA9E3-15C2-4F2B-BE23-4A1A6C94E31B}");
    }
}
