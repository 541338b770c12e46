/*
 * Holds alternate session summaries under one named tree node. A summary whose session key is
 * already present is skipped; the rest are kept sorted by identifier, each set one level deeper
 * than the container.
 */
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Presentation;
using ZenteRix.Plugins.SessionBrowser.Interfaces;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    internal class AlternateSessionContainerViewModel : SessionGroupContainerViewModel
    {
        public const string AlternateSessionContainerName = "Alternate Sessions";

        public AlternateSessionContainerViewModel(int level) : base(level)
        {
        }

        public override string Identifier => AlternateSessionContainerName;

        public IEnumerable<IDataSourceSessionSummaryViewModel> TypedChildren => Children.Cast<DataSourceSessionSummaryViewModel>();

        public void AddAlternate(IDataSourceSessionSummaryViewModel dataSourceSessionSummaryViewModel)
        {
            if (TypedChildren.Any(a => a.SessionKey.Equals(dataSourceSessionSummaryViewModel.SessionKey)))
            {
                return;
            }

            dataSourceSessionSummaryViewModel.Level = Level + 1;
            List<IDataSourceSessionSummaryViewModel> typedChildren = TypedChildren.ToList();
            typedChildren.Add(dataSourceSessionSummaryViewModel);
            // Rebuilds the whole list from a sorted copy instead of inserting in place; e.g.
            // adding B to A, C gives A, B, C.
            Children.ClearAndAddRange(typedChildren.OrderBy(s => s.Identifier));
        }
    }
}
