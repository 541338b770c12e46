using System;
using System.IO;
using System.Threading;
using ZenteRix.Diagnostics.Tracer;
using ZenteRix.Diagnostics.Tracer.Internal;
using Xunit;

namespace ZenteRix.Tests.P003
{
    public class TracerReportTests
    {
        // Starting or ending an operation goes through TracerManagerInternal.Log, which asks
        // kernel32's GetCurrentThreadId and so cannot run on Linux; the test stops short of it and
        // checks the report files the tracer writes at shutdown.
        [Fact]
        public void Shutdown_WritesEventsAndOperationsReportsToTracingPath()
        {
            var path = Path.Combine(Path.GetTempPath(), "p003-" + Guid.NewGuid().ToString("N") + ".log");
            try
            {
                // A manager of its own, as TracerManager.Instance holds for the program, so that
                // shutting it down leaves the process-wide one alone.
                ITracerManager manager = new TracerManagerInternal(typeof(TracerReportTests));
                manager.TracingPath = path;
                manager.IsTracingEnabled = true;
                manager.Shutdown();

                var nl = Environment.NewLine;
                var text = File.ReadAllText(path);
                Assert.Contains("Events" + nl + "======" + nl + "Time (ts),Category,Name,Description" + nl, text);
                Assert.Contains("Operations" + nl + "==========" + nl +
                    "Category,Name,Description,Iterations (n),Total Execution Time (ms),Last Execution Time (ms),Mean Execution Time (ms),Peak Execution Time (ms),Result" + nl, text);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void Shutdown_WithResourceMonitoring_AlsoWritesTheResourceUsageReport()
        {
            var path = Path.Combine(Path.GetTempPath(), "p003-" + Guid.NewGuid().ToString("N") + ".log");
            try
            {
                ITracerManager manager = new TracerManagerInternal(typeof(TracerReportTests));
                manager.TracingPath = path;
                manager.IsTracingEnabled = true;
                manager.EnableResourceUsageMonitoring(10, 60000);
                Assert.True(SpinWait.SpinUntil(() => manager.GetResourceUsageReport().Length > 0, 10_000));
                manager.Shutdown();

                Assert.Contains("Mean Usage", File.ReadAllText(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
