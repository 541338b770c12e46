using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SELNEVO.Core;
using Xunit;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Filter;
using ZenteRix.Api.Search;
using ZenteRix.Platform;
using ZenteRix.Plugins.SessionBrowser.Controllers.Filter;
using ZenteRix.Plugins.SessionBrowser.Interfaces;

namespace ZenteRix.Tests.P046
{
    /// <summary>
    /// The session browser's filter: the values the data sources offer become filter groups, the values the user ticks
    /// make the query handed to the data sources, and the query (kept in the settings as JSON) picks the sessions.
    /// </summary>
    public class SessionFilterTests
    {
        [Fact]
        public void TickedValuesPickTheSessionsAndSurviveTheSettings()
        {
            // The stub keeps the filter state the controller saves, which is what gets
            // round-tripped below.
            var configuration = DispatchProxy.Create<ISessionBrowserConfigurationService, ConfigurationStub>();
            var controller = new FilterConfiguratorController(configuration);
            controller.RebuildFilters(new[]
            {
                new FilterGroup("Driver", new List<FilterItem> { new FilterItem("Driver", "Alice"), new FilterItem("Driver", "Bob") }),
                new FilterGroup("Run", new List<FilterItem> { new FilterItem("Run", 1L), new FilterItem("Run", 2L) }),
            });
            controller.AddExplicitGroupName("Driver", "Run");

            var groups = controller.CustomizedConfiguration.TypedGroups;
            // Ticking Alice alone narrows Driver; Fill on Run selects its offered values, 1 and 2.
            groups.Single(g => g.Name == "Driver").Items.Single(i => Equals(i.Name, "Alice")).Selected = true;
            groups.Single(g => g.Name == "Run").Fill();
            controller.SetKeywords("wet");
            var saved = ((ConfigurationStub)(object)configuration).Saved;
            // The saved state goes through a JSON round trip, and the query used is the one that
            // survives it.
            Assert.True(new JsonSerializer().TryDeserialize(new JsonSerializer().Serialize(saved), out FilterControllerRationalState state));

            var sessions = new[]
            {
                Summary("a1", ("Driver", "Alice"), ("Run", 1), ("Weather", "Wet track")),
                Summary("a2", ("Driver", "Alice"), ("Run", 2), ("Weather", "Dry")),
                Summary("b1", ("Driver", "Bob"), ("Run", 1), ("Weather", "Wet")),
                Summary("a3", ("Driver", "Alice"), ("Run", 3), ("Weather", "Wet")),
            };
            // Only a1 matches. a2 fails the keyword ("Dry"), b1 the driver, and a3 the run (3 is
            // not among the offered values). "wet" matching "Wet track" shows the keyword ignores
            // case and can match part of a value.
            Assert.Equal(new[] { "a1" }, sessions.Where(state.FilterExpression.IsMatch).Select(s => ((SummaryStub)(object)s).Name));
        }

        private static ISessionSummary Summary(string name, params (string Name, object Value)[] properties)
        {
            var summary = DispatchProxy.Create<ISessionSummary, SummaryStub>();
            ((SummaryStub)(object)summary).Name = name;
            ((SummaryStub)(object)summary).Properties = properties.ToDictionary(p => p.Name, p => p.Value);
            return summary;
        }

        /// <summary>
        /// A session summary with its name, its details and no key or file.
        /// </summary>
        public class SummaryStub : DispatchProxy
        {
            /// <summary>
            /// Read only through the cast; the proxy never hands it out as a member answer.
            /// </summary>
            public string Name { get; set; }

            public IReadOnlyDictionary<string, object> Properties { get; set; }

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                switch (targetMethod.Name)
                {
                    case "get_Properties":
                        return Properties;
                    // Every summary gives the same empty key.
                    case "get_Key":
                        return SessionKey.Empty;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Settings with nothing saved yet; keeps the filter state the controller saves.
        /// </summary>
        public class ConfigurationStub : DispatchProxy
        {
            public FilterControllerRationalState Saved { get; private set; }

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                switch (targetMethod.Name)
                {
                    case nameof(ISessionBrowserConfigurationService.SetFilterConfiguration):
                        Saved = (FilterControllerRationalState)args[0];
                        return null;
                    case nameof(ISessionBrowserConfigurationService.GetFilterLimit):
                        return 100;
                    default:
                        // All other members return null, including reads of saved settings, so the
                        // controller starts with nothing saved.
                        return null;
                }
            }
        }
    }
}
