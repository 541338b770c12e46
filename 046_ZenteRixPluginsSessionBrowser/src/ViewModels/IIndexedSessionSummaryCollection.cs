/*
 * Contract for a list of session summary view models that notifies on changes and can create a
 * collection view. It adds lookups by SessionKey: Contains and TryGetValue find a session, while
 * ContainsAssociate and RemoveAssociate work on associate keys. AddRange and RemoveRange change
 * many items in one call.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using ZenteRix.Api;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using SELNEVO.Core;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    internal interface IIndexedSessionSummaryCollection : INotifyingCollection<IDataSourceSessionSummaryViewModel>, INotifyCollectionChanged, INotifyPropertyChanged, IList<IDataSourceSessionSummaryViewModel>, ICollection<IDataSourceSessionSummaryViewModel>, IEnumerable<IDataSourceSessionSummaryViewModel>, IEnumerable, ICollectionViewFactory
    {
        void AddRange(IEnumerable<IDataSourceSessionSummaryViewModel> items);

        bool Contains(SessionKey sessionKey);

        bool ContainsAssociate(SessionKey associateSessionKey);

        void RemoveAssociate(SessionKey sessionKey);

        void RemoveRange(IEnumerable<IDataSourceSessionSummaryViewModel> sessionsToRemove);

        bool TryGetValue(SessionKey key, out IDataSourceSessionSummaryViewModel viewModel);
    }
}
