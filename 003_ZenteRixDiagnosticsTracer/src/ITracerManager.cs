namespace ZenteRix.Diagnostics.Tracer
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Defines the tracer manager interface, which is responsible for creating tracers and accessing common core features of the application.
    /// </summary>
    public interface ITracerManager
    {
        /// <summary>
        /// Gets the default tracer associated with this class.
        /// </summary>
        ITracer DefaultTracer { get; }

        /// <summary>
        /// Gets a flag indicating if resource usage monitoring is enabled or not.
        /// </summary>
        bool IsResourceUsageMonitoringEnabled { get; }

        /// <summary>
        /// Gets or sets a flag indicating if tracing is enabled or not.
        /// </summary>
        bool IsTracingEnabled { get; set; }

        /// <summary>
        /// Gets the current resource usage sample rate, in milliseconds.
        /// </summary>
        int ResourceUsageSampleRateInMs { get; }

        /// <summary>
        /// Gets the current resource usage summary interval, in milliseconds.
        /// </summary>
        int ResourceUsageSummaryIntervalInMs { get; }

        /// <summary>
        /// Gets a list of tracers.
        /// </summary>
        IReadOnlyList<ITracer> Tracers { get; }

        /// <summary>
        /// Gets or sets the path containing all tracing output.
        /// </summary>
        string TracingPath { get; set; }

        /// <summary>
        /// Creates a null tracer for the specified class type.
        /// </summary>
        /// <typeparam name="TClass">The class type to use for the tracer.</typeparam>
        /// <param name="category">The category to create the tracer with, or <c>null</c> if not applicable.</param>
        /// <param name="enabled">A flag indicating if the tracer is enabled or not.</param>
        /// <returns>An instance of <see cref="ITracer"/> for the specified class.</returns>
        ITracer CreateNullTracer<TClass>(string category = "", bool enabled = false);

        /// <summary>
        /// Creates a null tracer for the specified class type.
        /// </summary>
        /// <param name="classType">The class type to use for the tracer.</param>
        /// <param name="category">The category to create the tracer with, or <c>null</c> if not applicable.</param>
        /// <param name="enabled">A flag indicating if the tracer is enabled or not.</param>
        /// <returns>An instance of <see cref="ITracer"/> for the specified class.</returns>
        ITracer CreateNullTracer(Type classType, string category = "", bool enabled = false);

        /// <summary>
        /// Creates a tracer for the specified class type.
        /// </summary>
        /// <typeparam name="TClass">The class type to use for the tracer.</typeparam>
        /// <param name="category">The category to create the tracer with, or <c>null</c> if not applicable.</param>
        /// <param name="enabled">A flag indicating if the tracer is enabled or not.</param>
        /// <returns>An instance of <see cref="ITracer"/> for the specified class.</returns>
        ITracer CreateTracer<TClass>(string category = "", bool enabled = true);

        /// <summary>
        /// Creates a tracer for the specified class type.
        /// </summary>
        /// <param name="classType">The class type to use for the tracer.</param>
        /// <param name="category">The category to create the tracer with, or <c>null</c> if not applicable.</param>
        /// <param name="enabled">A flag indicating if the tracer is enabled or not.</param>
        /// <returns>An instance of <see cref="ITracer"/> for the specified class.</returns>
        ITracer CreateTracer(Type classType, string category = "", bool enabled = true);

        /// <summary>
        /// Disables resource usage monitoring.
        /// </summary>
        void DisableResourceUsageMonitoring();

        /// <summary>
        /// Enables resource usage monitoring.
        /// </summary>
        /// <param name="sampleRateInMs">The rate at which the data is polled.</param>
        /// <param name="summaryIntervalInMs">The interval at which to generate the resource usage summary.</param>
        void EnableResourceUsageMonitoring(int sampleRateInMs = 5000, int summaryIntervalInMs = 60000);

        /// <summary>
        /// Gets a report of all events.
        /// </summary>
        /// <returns>The report as a string.</returns>
        string GetEventsReport();

        /// <summary>
        /// Gets a report of all operations.
        /// </summary>
        /// <param name="sortByIndex">The index to sort by.</param>
        /// <param name="sortAscending">A flag indicating if sorting should be done in ascending order or not.</param>
        /// <returns>The report as a string.</returns>
        string GetOperationsReport(int sortByIndex, bool sortAscending);

        /// <summary>
        /// Gets a report of the resource usage information.
        /// </summary>
        /// <returns>The report as a string.</returns>
        string GetResourceUsageReport();

        /// <summary>
        /// Gets a thread report.
        /// </summary>
        /// <param name="onlyActiveThreads">A flag indicating whether only active threads should be logged or not.</param>
        /// <param name="combineAllThreads">A flag indicating whether all threads should be combined together if they don't have names or not.</param>
        /// <returns>The report as a string.</returns>
        string GetThreadsReport(bool onlyActiveThreads, bool combineAllThreads);

        /// <summary>
        /// Generates a log of events.
        /// </summary>
        void LogEvents();

        /// <summary>
        /// Generates a log of the operations.
        /// </summary>
        /// <param name="sortByIndex">The index to sort by.</param>
        /// <param name="sortAscending">A flag indicating if sorting should be done in ascending order or not.</param>
        void LogOperations(int sortByIndex, bool sortAscending);

        /// <summary>
        /// Generates a log of resource usages.
        /// </summary>
        void LogResourceUsage();

        /// <summary>
        /// Generates a log of all threads that are active.
        /// </summary>
        /// <param name="onlyActiveThreads">A flag indicating whether only active threads should be logged or not.</param>
        /// <param name="combineAllThreads">A flag indicating whether all threads should be combined together if they don't have names or not.</param>
        void LogThreads(bool onlyActiveThreads, bool combineAllThreads);

        /// <summary>
        /// Shuts down the tracer.
        /// </summary>
        void Shutdown();
    }
}
