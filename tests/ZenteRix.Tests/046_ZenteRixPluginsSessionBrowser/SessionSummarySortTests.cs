using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Xunit;
using ZenteRix.Plugins.SessionBrowser.Interfaces;
using ZenteRix.Plugins.SessionBrowser.ViewModels;

namespace ZenteRix.Tests.P046
{
    /// <summary>
    /// The session browser's session list is sorted with DataSourceSessionSummaryViewModelComparer (the sort field
    /// and direction of the filter): pinned sessions stay on top whatever the direction, the rest follow the field,
    /// which may be a session detail read through the view model's indexer ("[Driver]").
    /// </summary>
    public class SessionSummarySortTests
    {
        [Fact]
        public void SortingByASessionDetailDescendingKeepsPinnedSessionsOnTop()
        {
            var sessions = new List<IDataSourceSessionSummaryViewModel>
            {
                Session("run1", "Alice", pinned: false),
                Session("run2", "Carol", pinned: false),
                Session("run3", "Bob", pinned: true),
                Session("run4", "Dave", pinned: false),
            };

            sessions.Sort(new DataSourceSessionSummaryViewModelComparer("[Driver]", ListSortDirection.Descending));

            Assert.Equal(new[] { "run3", "run4", "run2", "run1" }, sessions.Select(s => s.Identifier));
        }

        private static IDataSourceSessionSummaryViewModel Session(string identifier, string driver, bool pinned)
        {
            var session = DispatchProxy.Create<IDataSourceSessionSummaryViewModel, SessionSummaryStub>();
            var stub = (SessionSummaryStub)(object)session;
            stub.Values["Identifier"] = identifier;
            stub.Values["IsPinned"] = pinned;
            stub.Details["Driver"] = driver;
            return session;
        }

        /// <summary>
        /// A session summary view model that answers the identifier, the pinned flag and its session details.
        /// </summary>
        public class SessionSummaryStub : DispatchProxy
        {
            public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();

            public Dictionary<string, object> Details { get; } = new Dictionary<string, object>();

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                if (targetMethod.Name == "get_Item")
                {
                    return Details[(string)args[0]];
                }

                return Values[targetMethod.Name.Substring("get_".Length)];
            }
        }
    }
}
