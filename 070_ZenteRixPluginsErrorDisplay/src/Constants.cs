/*
 * Holds two internal integer delay constants for searching and refreshing.
 */
namespace ZenteRix.Plugins.ErrorDisplay
{
    class Constants
    {
        internal const int SearchDelay = 250;
        internal const int RefreshDelay = 500;
    }
}
