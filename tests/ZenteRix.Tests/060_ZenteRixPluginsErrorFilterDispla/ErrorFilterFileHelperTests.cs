using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Plugins.ErrorFilterDisplay.ViewModel;

namespace ZenteRix.Tests.P060
{
    public class ErrorFilterFileHelperTests
    {
        /// <summary>
        /// Records the first argument of every call made on the proxied bus.
        /// </summary>
        public class SentSignals : DispatchProxy
        {
            public List<object> Signals { get; } = new List<object>();

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                Signals.Add(args[0]);
                return null;
            }
        }

        [Fact]
        public void ExportedErrorFiltersImportAsTheSameGroupsAndIds()
        {
            // A fresh GUID name keeps parallel runs apart. The file is deleted in the finally
            // block even when an assertion fails.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            var signalBus = DispatchProxy.Create<ISignalBus, SentSignals>();
            var filters = new Dictionary<string, ISet<string>>
            {
                ["Engine"] = new HashSet<string> { "E001", "E002" },
                ["Gearbox"] = new HashSet<string> { "G100" }
            };
            try
            {
                ErrorFilterFileHelper.ExportErrorFilter(path, filters, signalBus, "display-1");
                var imported = ErrorFilterFileHelper.ImportFile(path);

                // Keys are sorted because the import order is not part of the rule.
                Assert.Equal(new[] { "Engine", "Gearbox" }, imported.Keys.OrderBy(k => k));
                Assert.True(imported["Engine"].SetEquals(filters["Engine"]));
                Assert.True(imported["Gearbox"].SetEquals(filters["Gearbox"]));
                // One export sends exactly one signal, whatever the number of groups.
                Assert.Single(((SentSignals)(object)signalBus).Signals);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
