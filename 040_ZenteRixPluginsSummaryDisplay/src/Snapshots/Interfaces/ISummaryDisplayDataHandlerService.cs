/*
 * Provides an ISummaryDisplayDataHandler for a Display and accepts handlers back for removal.
 */
using ZenteRix.Api.Model;

namespace ZenteRix.Plugins.SummaryDisplay.Snapshots.Interfaces {
    internal interface ISummaryDisplayDataHandlerService {
        ISummaryDisplayDataHandler GetDataHandler(Display display);
        void RemoveDataHandler(ISummaryDisplayDataHandler dataHandler);
    }
}
