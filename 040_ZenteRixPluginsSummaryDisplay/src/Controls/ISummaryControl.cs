/*
 * Contract for a control that shows summary rows from a DataTable and takes its styling from an
 * ISummaryDisplayViewModel.
 */
using System.Data;

using ZenteRix.Plugins.SummaryDisplay.Interfaces;

namespace ZenteRix.Plugins.SummaryDisplay.Controls {
    internal interface ISummaryControl {
        void AutoResizeColumns();
        void ClearDisplay();
        void SetDataSource(DataTable dataTableSource, bool forceHeaderRefresh, bool sessionIsLive);
        void SetViewModel(ISummaryDisplayViewModel model);
        void UpdateStyleFromViewModel();
    }
}
