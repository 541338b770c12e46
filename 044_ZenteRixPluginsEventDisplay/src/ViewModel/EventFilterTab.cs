/*
 * Names the event filter tabs: all, each priority level, and masked.
 */
namespace ZenteRix.Plugins.EventDisplay.ViewModel
{
    public enum EventFilterTab
    {
        All,
        High,
        Medium,
        Low,
        Masked
    }
}
