/*
 * Counts how many sessions of a fixed-size batch loaded; AllSessionsSuccessfullyLoaded is true
 * only when the count equals BatchSize exactly.
 */
namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    internal sealed class AppendLoad
    {
        public AppendLoad(int batchSize)
        {
            BatchSize = batchSize;
        }

        public bool AllSessionsSuccessfullyLoaded => SuccessfullyLoadedCount == BatchSize;

        public int BatchSize { get; }

        public int SuccessfullyLoadedCount { get; set; }
    }
}
