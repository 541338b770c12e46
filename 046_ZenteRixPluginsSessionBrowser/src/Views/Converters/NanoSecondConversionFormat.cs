/*
 * Display formats for nanosecond values: DateTime 0, ShortDateTime 1, LapTime 2.
 */
namespace ZenteRix.Plugins.SessionBrowser.Views.Converters
{
    public enum NanoSecondConversionFormat
    {
        DateTime = 0,
        ShortDateTime = 1,
        LapTime = 2
    }
}
