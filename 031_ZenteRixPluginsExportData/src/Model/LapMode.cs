/*
 * Lists the ways laps can be chosen for the LapMode setting.
 */
namespace ZenteRix.Plugins.ExportData.Model
{
    internal enum LapMode
    {
        Fastest,
        Latest,
        Timed,
        All,
        Selected,
        Custom
    }
}
