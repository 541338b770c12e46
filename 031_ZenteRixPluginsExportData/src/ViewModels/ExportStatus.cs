/*
 * Names four export states: idle, in progress, done and failed.
 */
namespace ZenteRix.Plugins.ExportData.ViewModels
{
    internal enum ExportStatus
    {
        Idle,
        Done,
        Failed,
        InProgress
    }
}
