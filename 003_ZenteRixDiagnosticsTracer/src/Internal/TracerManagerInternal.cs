using System.Diagnostics;
using System.ComponentModel;
using MathNet.Numerics.Statistics;

namespace ZenteRix.Diagnostics.Tracer.Internal;

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

internal sealed class TracerManagerInternal : ITracerManagerInternal
{
    private const int SyncIntervalInMs = 1000;

    private readonly object apiPadLock = new object();
    private readonly Process currentProcess = Process.GetCurrentProcess();
    private readonly object dataPadLock = new object();

    private readonly List<Event> events = new List<Event>();
    private readonly Stopwatch messageStopwatch = Stopwatch.StartNew();
    private readonly Dictionary<string, Dictionary<string, OperationSummary>> operations = new Dictionary<string, Dictionary<string, OperationSummary>>();
    private readonly List<Message> pendingMessages = new List<Message>();
    private readonly ManualResetEventSlim settingsChangedEvent = new ManualResetEventSlim(false);
    private readonly ManualResetEventSlim shutdownEvent = new ManualResetEventSlim(false);
    private readonly DateTime startTime = DateTime.UtcNow;
    private readonly Dictionary<uint, ThreadSummary> threads = new Dictionary<uint, ThreadSummary>();
    private readonly Dictionary<string, Dictionary<string, ITracer>> tracers = new Dictionary<string, Dictionary<string, ITracer>>();
    private bool isTracingEnabled;

    private int resourceUsageSampleRateInMs = 5000;
    private int resourceUsageSummaryIntervalInMs = 60000;
    private ResourceMonitor? resourceMonitor;
    private Task? tracerTask;
    private string tracingPath;

    public TracerManagerInternal(Type defaultTracerClassType)
    {
        DefaultTracer = CreateTracer(defaultTracerClassType, string.Empty, true);
    }

    public ITracer DefaultTracer { get; }

    public bool IsResourceUsageMonitoringEnabled
    {
        get
        {
            lock (apiPadLock)
            {
                return resourceMonitor != null;
            }
        }
    }

    public bool IsTracingEnabled
    {
        get
        {
            lock (apiPadLock)
            {
                return isTracingEnabled;
            }
        }
        set
        {
            lock (apiPadLock)
            {
                isTracingEnabled = value;
                StartTaskIfNeeded();
            }
        }
    }

    public int ResourceUsageSampleRateInMs
    {
        get
        {
            lock (apiPadLock)
            {
                return resourceUsageSampleRateInMs;
            }
        }
    }

    public int ResourceUsageSummaryIntervalInMs
    {
        get
        {
            lock (apiPadLock)
            {
                return resourceUsageSummaryIntervalInMs;
            }
        }
    }

    public IReadOnlyList<ITracer> Tracers
    {
        get
        {
            lock (apiPadLock)
            {
                return tracers.Values.SelectMany(d => d.Values).ToList();
            }
        }
    }

    public string TracingPath
    {
        get
        {
            lock (apiPadLock)
            {
                return tracingPath;
            }
        }
        set
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException("Tracing path expected.");
            }

            lock (apiPadLock)
            {
                if (!string.IsNullOrEmpty(tracingPath))
                {
                    throw new InvalidProgramException("Once set the tracing path cannot be changed.");
                }

                tracingPath = value;
                StartTaskIfNeeded();
            }
        }
    }

    public ITracer CreateNullTracer<TClass>(string category, bool enabled)
    {
        return CreateNullTracer(typeof(TClass), category, enabled);
    }

    public ITracer CreateNullTracer(Type classType, string category, bool enabled)
    {
        return CreateTracer(classType, category, (cat, cls) => new NullTracer(this, cat, cls, enabled));
    }

    public ITracer CreateTracer<TClass>(string category, bool enabled)
    {
        return CreateTracer(typeof(TClass), category, enabled);
    }

    public ITracer CreateTracer(Type classType, string category, bool enabled)
    {
        return CreateTracer(classType, category, (cat, cls) => new Tracer(this, cat, cls, enabled));
    }

    public void DisableResourceUsageMonitoring()
    {
        lock (apiPadLock)
        {
            resourceMonitor = null;
        }

        settingsChangedEvent.Set();
    }

    public void EnableResourceUsageMonitoring(int sampleRateInMs, int summaryIntervalInMs)
    {
        lock (apiPadLock)
        {
            resourceUsageSampleRateInMs = sampleRateInMs;
            resourceUsageSummaryIntervalInMs = summaryIntervalInMs;
            resourceMonitor = new ResourceMonitor(Process.GetCurrentProcess(), summaryIntervalInMs);
        }

        settingsChangedEvent.Set();
    }

    public string GetEventsReport()
    {
        return GenerateEventsReport();
    }

    public string GetOperationsReport(int sortByIndex, bool sortAscending)
    {
        return GenerateOperationsReport(sortByIndex, sortAscending);
    }

    public string GetResourceUsageReport()
    {
        ResourceMonitor? resourceMonitor1;

        lock (apiPadLock)
        {
            resourceMonitor1 = resourceMonitor;
        }

        if (resourceMonitor1 == null)
        {
            return string.Empty;
        }

        return GenerateResourceUsageReport(resourceMonitor1);
    }

    public string GetThreadsReport(bool onlyActiveThreads, bool combineAllThreads)
    {
        return GenerateThreadsReport(onlyActiveThreads, combineAllThreads);
    }

    public void LogEvents()
    {
        Log(MessageType.LogEvents);
    }

    public void LogOperations(int sortByIndex, bool sortAscending)
    {
        Log(MessageType.LogOperations, Message.GetFlags(false, false, false,
            sortByIndex, sortAscending));
    }

    public void LogResourceUsage()
    {
        Log(MessageType.LogResourceUsage);
    }

    public void LogThreads(bool onlyActiveThreads, bool combineAllThreads)
    {
        Log(MessageType.LogThreads, Message.GetFlags(false, onlyActiveThreads, combineAllThreads));
    }

    public void Shutdown()
    {
        if (tracerTask != null)
        {
            shutdownEvent.Set();
            tracerTask.Wait();
            tracerTask.Dispose();
            tracerTask = null;
        }

        shutdownEvent.Dispose();
        settingsChangedEvent.Dispose();
    }

    public void AddEvent(ITracer tracer, string name, string description)
    {
        Log(MessageType.Event, Message.GetFlags(tracer.IsTracingEnabled), null, name, description, null,
            tracer.Category, "EVENT");
    }

    public void EndOperation(ITracer tracer, string name, ITracerResult? result, bool success)
    {
        if (success)
        {
            Log(MessageType.EndOperation, Message.GetFlags(tracer.IsTracingEnabled), null, name, "ended",
                result, tracer.Category, "OP");
        }
        else
        {
            Log(MessageType.EndOperation, Message.GetFlags(tracer.IsTracingEnabled), null, name, "ended",
                result, tracer.Category, "OP", "FAIL");
        }
    }

    public void EnterMethod(ITracer tracer, string className, string functionName, string text)
    {
        Log(MessageType.EnterMethod, Message.GetFlags(tracer.IsTracingEnabled), className, functionName, text,
            null, tracer.Category, "IN");
    }

    public void ExitMethod(ITracer tracer, string className, string functionName, string text,
        bool success)
    {
        if (success)
        {
            Log(MessageType.ExitMethod, Message.GetFlags(tracer.IsTracingEnabled), className, functionName,
                text, null, tracer.Category, "OUT");
        }
        else
        {
            Log(MessageType.ExitMethod, Message.GetFlags(tracer.IsTracingEnabled), className, functionName,
                text, null, tracer.Category, "OUT", "FAIL");
        }
    }

    public void RemoveOperation(ITracer tracer, string name)
    {
        Log(MessageType.RemoveOperation, Message.GetFlags(tracer.IsTracingEnabled), null,
            name, "removed", null, tracer.Category, "OP");
    }

    public void RemoveTracer(ITracer tracer)
    {
        RemoveOperation(tracer, string.Empty);

        lock (apiPadLock)
        {
            if (tracers.TryGetValue(tracer.Category, out var tracersOfCateogry) &&
                tracersOfCateogry.Remove(tracer.ClassName) && !tracersOfCateogry.Any())
            {
                tracers.Remove(tracer.Category);
            }
        }
    }

    public void ResetOperation(ITracer tracer, string name)
    {
        Log(MessageType.ResetOperation, Message.GetFlags(tracer.IsTracingEnabled), null, name,
            "reset", null, tracer.Category, "OP");
    }

    public void StartOperation(ITracer tracer, string name, string description, ITracerResult? result)
    {
        Log(MessageType.StartOperation, Message.GetFlags(tracer.IsTracingEnabled, logIgnoreResult: true),
            null, name, description, result, tracer.Category, "OP");
    }

    public void Trace(string category, string text)
    {
        Log(MessageType.Trace, Message.GetFlags(true), null, string.Empty, text, null, category);
    }

    public void Trace(string[] categories, string text)
    {
        Log(MessageType.Trace, Message.GetFlags(true), null, string.Empty, text, null, categories);
    }

    private static void AppendMethodsReport(StringBuilder report, string title, IDictionary<string, MethodSummary> methods)
    {
        var totalMethodsExecutionTimeInMs = methods.Sum(m => m.Value.TotalExecutionTimeInMs);

        ReportWriter.AppendTitle(report, title);
        ReportWriter.AppendValues(report, "Category", "Class", "Name",
            "Calls (n)",
            "Own Execution Time (ms)", "Own Execution Time (%)",
            "Total Execution Time (ms)", "Total Execution Time (%)",
            "Last Execution Time (ms)", "Mean Execution Time (ms)", "Peak Execution Time (ms)");
        foreach (var methodSummaryKvp in methods.OrderByDescending(m => m.Value.OwnExecutionTimeInMs))
        {
            var sampleCount = methodSummaryKvp.Value.ExecutionTimesInMs.Count;
            var uniqueSampleCount = methodSummaryKvp.Value.TotalCount > 0
                ? methodSummaryKvp.Value.TotalCount
                : sampleCount;

            var methodOwnPercentExecutionTimeInMs =
                Math.Abs(methodSummaryKvp.Value.TotalExecutionTimeInMs) > double.Epsilon
                    ? methodSummaryKvp.Value.OwnExecutionTimeInMs /
                      methodSummaryKvp.Value.TotalExecutionTimeInMs * 100
                    : 100;
            var methodOwnPercentMethodsTotalExecutionTimeInMs =
                Math.Abs(totalMethodsExecutionTimeInMs) > double.Epsilon
                    ? methodSummaryKvp.Value.TotalExecutionTimeInMs /
                      totalMethodsExecutionTimeInMs * 100
                    : 100;

            ReportWriter.AppendValues(report,
                methodSummaryKvp.Value.Category,
                methodSummaryKvp.Value.ClassName,
                methodSummaryKvp.Value.MethodName,
                uniqueSampleCount,
                Math.Round(methodSummaryKvp.Value.OwnExecutionTimeInMs, 3),
                Math.Round(methodOwnPercentExecutionTimeInMs, 3),
                Math.Round(methodSummaryKvp.Value.TotalExecutionTimeInMs, 3),
                Math.Round(methodOwnPercentMethodsTotalExecutionTimeInMs, 3),
                Math.Round(methodSummaryKvp.Value.LastExecutionTimeInMs, 3),
                Math.Round(sampleCount > 0 ? methodSummaryKvp.Value.ExecutionTimesInMs.Mean : 0d, 3),
                Math.Round(sampleCount > 0 ? methodSummaryKvp.Value.ExecutionTimesInMs.Maximum : 0d, 3));
        }
    }

    private static void ClearTracingPath(string path)
    {
        try
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
        catch (Exception)
        {
            // Ignore errors
        }
    }

    private ITracer CreateTracer(Type classType, string category, Func<string, string, ITracer> tracerFactory)
    {
        if (classType == null || string.IsNullOrEmpty(classType.FullName))
        {
            throw new ArgumentNullException(nameof(classType));
        }

        if (string.IsNullOrEmpty(category))
        {
            category = classType.Name;
        }

        lock (apiPadLock)
        {
            if (!tracers.TryGetValue(category, out var tracersOfCategory))
            {
                tracersOfCategory = new Dictionary<string, ITracer>();
                tracers.Add(category, tracersOfCategory);
            }

            var fullClassType = classType.FullName;
            if (!tracersOfCategory.TryGetValue(fullClassType, out var tracerOfCategory))
            {
                tracerOfCategory = tracerFactory(category, fullClassType);
                tracersOfCategory.Add(fullClassType, tracerOfCategory);
            }

            return tracerOfCategory;
        }
    }

    private void DoLoop()
    {
        ClearTracingPath(tracingPath);

        ResourceMonitor? activeResourceMonitor = null;
        var resourceMonitoringSampleRateInMs = 0;
        long? nextResourceUsageUpdateDue = null;
        var nextLogSyncDue = 1000L;
        var copyOfPendingMessages = new List<Message>();

        var waitHandles = new List<WaitHandle>();
        var shutdownHandleIndex = waitHandles.Count;
        waitHandles.Add(shutdownEvent.WaitHandle);
        var settingsChangedHandleIndex = waitHandles.Count;
        waitHandles.Add(settingsChangedEvent.WaitHandle);

        var stopwatch = Stopwatch.StartNew();
        long now = 0;
        var waitHandlesArray = waitHandles.ToArray();

        while (true)
        {
            var resourceUsageWaitInMs = nextResourceUsageUpdateDue is not null
                ? (int)Math.Max(0, nextResourceUsageUpdateDue.Value - now)
                : int.MaxValue;
            var logSyncWaitInMs = (int)Math.Max(0, nextLogSyncDue - now);
            var waitTime = Math.Min(resourceUsageWaitInMs, logSyncWaitInMs);
            var waitHandle = WaitHandle.WaitAny(waitHandlesArray, waitTime);

            try
            {
                if (waitHandle == shutdownHandleIndex)
                {
                    OnShutdown(activeResourceMonitor, copyOfPendingMessages);
                    break;
                }

                now = stopwatch.ElapsedMilliseconds;
                if (waitHandle == settingsChangedHandleIndex)
                {
                    OnUpdateSettings(now, ref activeResourceMonitor, out resourceMonitoringSampleRateInMs,
                        out nextResourceUsageUpdateDue);
                    settingsChangedEvent.Reset();
                }

                if (nextResourceUsageUpdateDue <= now)
                {
                    nextResourceUsageUpdateDue =
                        OnUpdateResourceUsage(now, activeResourceMonitor, resourceMonitoringSampleRateInMs);
                    now = stopwatch.ElapsedMilliseconds;
                }

                if (nextLogSyncDue <= now)
                {
                    OnFlushMessages(activeResourceMonitor, copyOfPendingMessages);
                    now = stopwatch.ElapsedMilliseconds;
                    nextLogSyncDue = now + SyncIntervalInMs;
                }
            }
            catch
            {
                // Ignore errors
            }
        }
    }

    private string GenerateEventsReport()
    {
        var report = new StringBuilder();
        ReportWriter.AppendTitle(report, "Events");
        ReportWriter.AppendValues(report, "Time (ts)", "Category", "Name",
            "Description");
        lock (dataPadLock)
        {
            foreach (var @event in events)
            {
                ReportWriter.AppendValues(report, @event.Time.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                    @event.Category, @event.Name,
                    @event.Description);
            }
        }

        return report.ToString();
    }

    private string GenerateOperationsReport(int sortByIndex, bool sortAscending)
    {
        IEnumerable<object[]> rows;
        lock (dataPadLock)
        {
            rows = operations.SelectMany(kvp =>
                kvp.Value.Select(v =>
                {
                    var operationSummary = v.Value;
                    var uniqueSampleCount = operationSummary.ExecutionTimesInMs.Count;
                    var resultAsString = operationSummary.Result?.Value ?? string.Empty;
                    object[] resultRow =
                    {
                        kvp.Key, v.Key, operationSummary.Description, uniqueSampleCount,
                        Math.Round(operationSummary.TotalExecutionTimeInMs, 3),
                        Math.Round(operationSummary.LastExecutionTimeInMs, 3),
                        Math.Round(uniqueSampleCount > 0 ? operationSummary.ExecutionTimesInMs.Mean : 0d, 3),
                        Math.Round(uniqueSampleCount > 0 ? operationSummary.ExecutionTimesInMs.Maximum : 0d, 3),
                        resultAsString
                    };
                    return resultRow;
                })
            ).ToList();
        }

        if ((sortByIndex >= 0) && (sortByIndex < OperationsColumns.Length))
        {
            if (sortAscending)
            {
                rows = rows.OrderBy(op => op[sortByIndex],
                    OperationsColumns[sortByIndex].Item2);
            }
            else
            {
                rows = rows.OrderByDescending(op => op[sortByIndex],
                    OperationsColumns[sortByIndex].Item2);
            }
        }

        var report = new StringBuilder();
        ReportWriter.AppendTitle(report, "Operations");
        ReportWriter.AppendValues(report, OperationsColumnsAsObjects);
        foreach (var row in rows)
        {
            ReportWriter.AppendValues(report, row);
        }

        return report.ToString();
    }

    private static string GenerateResourceUsageReport(ResourceMonitor resourceMonitor)
    {
        return resourceMonitor.GetResourceUsageReport(false, true, false);
    }

    private string GenerateThreadsReport(bool onlyActiveThreads, bool combineAllThreads)
    {
        var report = new StringBuilder();

        HashSet<uint>? activeThreadIds = null;
        if (onlyActiveThreads)
        {
            currentProcess.Refresh();
            activeThreadIds = new HashSet<uint>(currentProcess.Threads.Cast<ProcessThread>()
                .Select(t => (uint)t.Id));
        }

        lock (dataPadLock)
        {
            var methodSummaries = new Dictionary<string, MethodSummary>();
            foreach (var threadKvp in threads)
            {
                if ((activeThreadIds == null) || activeThreadIds.Contains(threadKvp.Key))
                {
                    var threadMethodSummaries = threadKvp.Value.Methods;
                    if (!combineAllThreads)
                    {
                        if (report.Length > 0)
                        {
                            report.AppendLine();
                        }

                        var title = $"Methods [{threadKvp.Key}]";
                        AppendMethodsReport(report, title, threadMethodSummaries);
                    }

                    foreach (var tmsKvp in threadMethodSummaries)
                    {
                        MethodSummary? methodSummary;
                        if (methodSummaries.TryGetValue(tmsKvp.Key, out methodSummary))
                        {
                            methodSummary.TotalExecutionTimeInMs += tmsKvp.Value.TotalExecutionTimeInMs;
                            methodSummary.ChildrenExecutionTimeInMs += tmsKvp.Value.ChildrenExecutionTimeInMs;
                            methodSummary.TotalCount += tmsKvp.Value.ExecutionTimesInMs.Count;
                        }
                        else
                        {
                            methodSummary = new MethodSummary(tmsKvp.Value.Category, tmsKvp.Value.ClassName,
                                tmsKvp.Value.MethodName)
                            {
                                TotalExecutionTimeInMs = tmsKvp.Value.TotalExecutionTimeInMs,
                                ChildrenExecutionTimeInMs = tmsKvp.Value.ChildrenExecutionTimeInMs,
                                TotalCount = tmsKvp.Value.ExecutionTimesInMs.Count
                            };
                            methodSummaries.Add(tmsKvp.Key, methodSummary);
                        }

                        methodSummary.ExecutionTimesInMs.Push(tmsKvp.Value.LastExecutionTimeInMs);

                        if (tmsKvp.Value.LastExecutionTime > methodSummary.LastExecutionTime)
                        {
                            methodSummary.LastExecutionTimeInMs = tmsKvp.Value.LastExecutionTimeInMs;
                            methodSummary.LastExecutionTime = tmsKvp.Value.LastExecutionTime;
                        }
                    }
                }
            }

            if (methodSummaries.Count > 0)
            {
                if (report.Length > 0)
                {
                    report.AppendLine();
                }

                AppendMethodsReport(report, "Methods [All]", methodSummaries);
            }
        }

        return report.ToString();
    }

    private void Log(MessageType type, MessageFlags flags = MessageFlags.None, string className = "",
        string name = "", string text = "", ITracerResult? result = null, params string[] categories)
    {
        var pendingMessage = new Message
        {
            Time = messageStopwatch.Elapsed,
            Type = type,
            Flags = flags,
            ThreadId = NativeMethods.GetCurrentThreadId(),
            Name = name,
            ClassName = className,
            Text = text,
            Result = result,
            Categories = categories
        };

        lock (apiPadLock)
        {
            if (tracerTask == null)
            {
                return;
            }

            pendingMessages.Add(pendingMessage);
        }
    }

    private void OnFlushMessages(ResourceMonitor? activeResourceMonitor,
        List<Message> copyOfPendingMessages)
    {
        bool logMessages;
        lock (apiPadLock)
        {
            logMessages = isTracingEnabled;
            copyOfPendingMessages.AddRange(pendingMessages);
            pendingMessages.Clear();
        }

        if (copyOfPendingMessages.Count == 0)
        {
            return;
        }

        using var file = File.AppendText(tracingPath);

        foreach (var message in copyOfPendingMessages)
        {
            ProcessMessage(activeResourceMonitor, file, logMessages, message);
        }

        copyOfPendingMessages.Clear();
    }

    private void OnLogResourceUsage(ResourceMonitor resourceMonitor)
    {
        var report = GenerateResourceUsageReport(resourceMonitor);
        if (string.IsNullOrWhiteSpace(report))
        {
            return;
        }

        using var file = File.AppendText(tracingPath);
        WriteMessage(file, report);
    }

    private void OnShutdown(ResourceMonitor? activeResourceMonitor, List<Message> copyOfPendingMessages)
    {
        if (activeResourceMonitor != null)
        {
            activeResourceMonitor.StopMonitoring();
            copyOfPendingMessages.Add(new Message
            {
                Type = MessageType.LogResourceUsage
            });
        }

        copyOfPendingMessages.AddRange(new[]
        {
            new Message
            {
                Type = MessageType.LogEvents
            },
            new Message
            {
                Type = MessageType.LogOperations
            },
            new Message
            {
                Type = MessageType.LogThreads
            }
        });

        OnFlushMessages(activeResourceMonitor, copyOfPendingMessages);
    }

    private static long OnUpdateResourceUsage(long now, ResourceMonitor activeResourceMonitor,
        int resourceMonitoringSampleRateInMs)
    {
        activeResourceMonitor.Update();
        return now + resourceMonitoringSampleRateInMs;
    }

    private void OnUpdateSettings(long now, ref ResourceMonitor? activeResourceMonitor,
        out int resourceMonitoringSampleRateInMs, out long? nextResourceUsageUpdateDue)
    {
        if (activeResourceMonitor != null)
        {
            activeResourceMonitor.StopMonitoring();
            OnLogResourceUsage(activeResourceMonitor);
        }

        lock (apiPadLock)
        {
            activeResourceMonitor = resourceMonitor;
            resourceMonitoringSampleRateInMs = resourceUsageSampleRateInMs;
        }

        if (activeResourceMonitor != null)
        {
            nextResourceUsageUpdateDue = now + resourceMonitoringSampleRateInMs;
        }
        else
        {
            nextResourceUsageUpdateDue = null;
        }
    }

    private void ProcessMessage(ResourceMonitor? activeResourceMonitor, StreamWriter file, bool logMessages,
        Message message)
    {
        DateTime messageTime;
        double? messageDurationInMs = null;
        var nesting = 0;

        try
        {
            lock (dataPadLock)
            {
                messageTime = startTime + message.Time;

                ThreadSummary? threadSummary;
                if (!threads.TryGetValue(message.ThreadId, out threadSummary))
                {
                    threadSummary = new ThreadSummary();
                    threads.Add(message.ThreadId, threadSummary);
                }

                nesting = threadSummary.CallStack.Count;

                var methodName = MethodSummary.GetFullName(message.ClassName, message.Name);
                MethodSummary? methodSummary;

                switch (message.Type)
                {
                    case MessageType.EnterMethod:
                        if (!threadSummary.Methods.TryGetValue(methodName, out methodSummary))
                        {
                            methodSummary = new MethodSummary(message.Categories[0], message.ClassName,
                                message.Name);
                            threadSummary.Methods.Add(methodSummary.FullName, methodSummary);
                        }

                        threadSummary.CallStack.Push(new Frame
                        {
                            ParentMethod = threadSummary.CallStack.Count > 0
                                ? threadSummary.CallStack.Peek().Method
                                : null,
                            Method = methodSummary,
                            StartTime = message.Time
                        });
                        break;
                    case MessageType.ExitMethod:
                        var frame = threadSummary.CallStack.Pop();
                        nesting--;

                        threadSummary.Methods.TryGetValue(methodName, out methodSummary);
                        methodSummary.LastExecutionTime = message.Time;
                        messageDurationInMs = (message.Time - frame.StartTime).TotalMilliseconds;
                        methodSummary.LastExecutionTimeInMs = messageDurationInMs.Value;
                        methodSummary.ExecutionTimesInMs.Push(messageDurationInMs.Value);
                        methodSummary.TotalExecutionTimeInMs += messageDurationInMs.Value;

                        if (frame.ParentMethod != null)
                        {
                            frame.ParentMethod.ChildrenExecutionTimeInMs += messageDurationInMs.Value;
                        }

                        break;
                    case MessageType.StartOperation:
                    case MessageType.EndOperation:
                    case MessageType.RemoveOperation:
                    case MessageType.ResetOperation:
                        ProcessOperation(message, out messageDurationInMs);
                        break;
                    case MessageType.Event:
                        events.Add(new Event
                        {
                            Category = message.Categories[0],
                            Name = message.Name,
                            Description = message.Text,
                            Time = messageTime
                        });
                        break;
                    case MessageType.LogEvents:
                        WriteMessage(file, GetEventsReport());
                        break;
                    case MessageType.LogOperations:
                        WriteMessage(file, GetOperationsReport(
                            message.GetOperationsSortIndex(),
                            message.HasFlag(MessageFlags.LogSortOperationsAscending)));
                        break;
                    case MessageType.LogThreads:
                        WriteMessage(file, GetThreadsReport(
                            message.HasFlag(MessageFlags.LogOnlyActiveThreads),
                            message.HasFlag(MessageFlags.LogCombineAllThreads)));
                        break;
                    case MessageType.LogResourceUsage:
                        WriteMessage(file, GenerateResourceUsageReport(activeResourceMonitor));
                        break;
                }
            }
        }
        catch (Exception ex)
        {
            file.WriteLine("Error: {0}", ex.Message);
            return;
        }

        if (logMessages && message.HasFlag(MessageFlags.Trace))
        {
            WriteMessage(file, nesting, message, messageTime, messageDurationInMs);
        }
    }

    private void ProcessOperation(Message pendingOperation, out double? messageDurationInMs)
    {
        messageDurationInMs = null;

        var category = pendingOperation.Categories[0];
        if (!operations.TryGetValue(category, out var operationsOfCategory))
        {
            operationsOfCategory = new Dictionary<string, OperationSummary>();
            operations.Add(category, operationsOfCategory);
        }

        operationsOfCategory.TryGetValue(pendingOperation.Name, out var operation);

        switch (pendingOperation.Type)
        {
            case MessageType.StartOperation:
                var operationStartTime = pendingOperation.Time;
                if (operation != null)
                {
                    if (operation.Result == null)
                    {
                        operation.Result = pendingOperation.Result;
                        operation.Result?.OnStartOperation(null);
                    }
                    else
                    {
                        operation.Result.OnStartOperation(pendingOperation.Result);
                    }

                    operation.Description = pendingOperation.Text;
                    operation.LastOperationStartTime = operationStartTime;
                }
                else
                {
                    operation =
                        new OperationSummary(pendingOperation.Text, operationStartTime)
                        {
                            Result = pendingOperation.Result
                        };
                    operationsOfCategory.Add(pendingOperation.Name, operation);
                }

                break;
            case MessageType.EndOperation:
                if (operation != null)
                {
                    if (operation.Result == null)
                    {
                        operation.Result = pendingOperation.Result;
                        operation.Result?.OnEndOperation(null);
                    }
                    else
                    {
                        operation.Result.OnEndOperation(pendingOperation.Result);
                    }

                    var operationEndTime = pendingOperation.Time;
                    messageDurationInMs = (operationEndTime - operation.LastOperationStartTime).TotalMilliseconds;
                    operation.LastExecutionTimeInMs = messageDurationInMs.Value;
                    operation.ExecutionTimesInMs.Push(messageDurationInMs.Value);
                    operation.TotalExecutionTimeInMs += messageDurationInMs.Value;
                }

                break;
            case MessageType.RemoveOperation:
                if (operation != null)
                {
                    operationsOfCategory.Remove(pendingOperation.Name);
                }
                else if (string.IsNullOrEmpty(pendingOperation.Name))
                {
                    operations.Remove(category);
                }

                break;
            case MessageType.ResetOperation:
                if (operation != null)
                {
                    operation.Reset();
                }
                else if (string.IsNullOrEmpty(pendingOperation.Name))
                {
                    foreach (var o in operationsOfCategory.Values)
                    {
                        o.Reset();
                    }
                }

                break;
        }
    }

    private void StartTaskIfNeeded()
    {
        if (tracerTask == null && isTracingEnabled && !string.IsNullOrEmpty(tracingPath))
        {
            tracerTask = Task.Factory.StartNew(DoLoop, CancellationToken.None,
                TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }
    }

    private void WriteMessage(TextWriter file, int nesting, Message message, DateTime messageTime,
        double? messageDurationInMs)
    {
        file.Write("[");
        file.Write(message.ThreadId.ToString("D3"));
        file.Write("]");

        file.Write("[");
        file.Write(messageTime.ToString("HH:mm:ss.fff"));
        file.Write("]");

        for (var i = 0; i < nesting; i++)
        {
            file.Write(".");
        }

        if (message.Categories.Length != 0)
        {
            file.Write("[");
            file.Write(string.Join(",", message.Categories));
            file.Write("]");
        }

        if (!string.IsNullOrEmpty(message.Name))
        {
            file.Write("[");
            file.Write(message.Name);
            file.Write("]");
        }

        if (messageDurationInMs != null)
        {
            file.Write("[Duration:");
            file.Write(messageDurationInMs.Value);
            file.Write("ms]");
        }

        if (message.Result != null && !message.HasFlag(MessageFlags.LogIgnoreResult))
        {
            file.Write("[=");
            file.Write(message.Result.Value);
            file.Write("]");
        }

        if (string.IsNullOrWhiteSpace(message.Text))
        {
            file.WriteLine();
        }
        else
        {
            file.WriteLine(message.Text);
        }
    }

    private void WriteMessage(TextWriter file, string text)
    {
        if (text.EndsWith(Environment.NewLine, StringComparison.Ordinal))
        {
            file.Write(text);
        }
        else
        {
            file.WriteLine(text);
        }
    }

    [Flags]
    private enum MessageFlags
    {
        None = 0,
        Trace = 1 << 0,
        LogOnlyActiveThreads = 1 << 1,
        LogCombineAllThreads = 1 << 2,
        LogSortOperations = 1 << 3,
        LogSortOperationsAscending = 1 << 4,
        LogIgnoreResult = 1 << 5
    }

    private enum MessageType
    {
        EnterMethod,
        ExitMethod,
        Trace,
        StartOperation,
        EndOperation,
        RemoveOperation,
        ResetOperation,
        Event,
        LogEvents,
        LogOperations,
        LogThreads,
        LogResourceUsage
    }

    private struct Message
    {
        public MessageType Type;
        public MessageFlags Flags;
        public uint ThreadId;
        public string Name;
        public string[] Categories;
        public string Text;
        public TimeSpan Time;

        public string ClassName;
        public ITracerResult? Result;

        public bool HasFlag(MessageFlags flags)
        {
            return (Flags & flags) == flags;
        }

        private const int SortOperationsByIndexFlagsStartPosition = 24;

        public static MessageFlags GetFlags(bool trace = false, bool logOnlyActiveThreads = false,
            bool logCombineAllThreads = false, int logSortOperationsByIndex = -1,
            bool logSortOperationsAscending = false, bool logIgnoreResult = false)
        {
            var newFlag = MessageFlags.None;

            if (trace)
            {
                newFlag |= MessageFlags.Trace;
            }

            if (logOnlyActiveThreads)
            {
                newFlag |= MessageFlags.LogOnlyActiveThreads;
            }

            if (logCombineAllThreads)
            {
                newFlag |= MessageFlags.LogCombineAllThreads;
            }

            if (logSortOperationsByIndex >= 0)
            {
                newFlag |= MessageFlags.LogSortOperations;
                newFlag = (MessageFlags)((int)newFlag | (logSortOperationsByIndex <<
                                                         SortOperationsByIndexFlagsStartPosition));
            }

            if (logSortOperationsAscending)
            {
                newFlag |= MessageFlags.LogSortOperationsAscending;
            }

            if (logIgnoreResult)
            {
                newFlag |= MessageFlags.LogIgnoreResult;
            }

            return newFlag;
        }

        public int GetOperationsSortIndex()
        {
            if (HasFlag(MessageFlags.LogSortOperations))
            {
                return (int)Flags >> SortOperationsByIndexFlagsStartPosition;
            }

            return -1;
        }
    }

    private class MethodSummary
    {
        public readonly string Category;
        public readonly string ClassName;
        public readonly MathNet.Numerics.Statistics.RunningStatistics ExecutionTimesInMs = new();
        public readonly string FullName;
        public readonly string MethodName;
        public double ChildrenExecutionTimeInMs;
        public TimeSpan LastExecutionTime;
        public double LastExecutionTimeInMs;
        public long TotalCount;
        public double TotalExecutionTimeInMs;

        public MethodSummary(string category, string className, string methodName)
        {
            Category = category;
            FullName = GetFullName(className, methodName);
            ClassName = className ?? string.Empty;
            MethodName = methodName;
        }

        public double OwnExecutionTimeInMs => TotalExecutionTimeInMs - ChildrenExecutionTimeInMs;

        public static string GetFullName(string className, string methodName)
        {
            if (string.IsNullOrEmpty(className))
            {
                return methodName;
            }

            return className + "." + methodName;
        }
    }

    private class OperationSummary
    {
        public string Description;
        public RunningStatistics ExecutionTimesInMs = new();
        public double LastExecutionTimeInMs;
        public TimeSpan LastOperationStartTime;
        public ITracerResult? Result;
        public double TotalExecutionTimeInMs;

        public OperationSummary(string description, TimeSpan lastOperationStartTime)
        {
            Description = description;
            LastOperationStartTime = lastOperationStartTime;
        }

        public void Reset()
        {
            ExecutionTimesInMs = new RunningStatistics();
            LastExecutionTimeInMs = 0;
            Result = null;
            TotalExecutionTimeInMs = 0;
        }
    }

    private class ThreadSummary
    {
        public readonly Stack<Frame> CallStack = new();
        public readonly Dictionary<string, MethodSummary> Methods = new();
    }

    private struct Event
    {
        public string Category;
        public string Name;
        public string Description;
        public DateTime Time;
    }

    private struct Frame
    {
        public MethodSummary Method;
        public MethodSummary? ParentMethod;
        public TimeSpan StartTime;
    }

    private static readonly (string, IComparer<object>)[] OperationsColumns =
    {
        ("Category", TracerComparer<string>.Default),
        ("Name", TracerComparer<string>.Default),
        ("Description", TracerComparer<string>.Default),
        ("Iterations (n)", TracerComparer<long>.Default),
        ("Total Execution Time (ms)", TracerComparer<double>.Default),
        ("Last Execution Time (ms)", TracerComparer<double>.Default),
        ("Mean Execution Time (ms)", TracerComparer<double>.Default),
        ("Peak Execution Time (ms)", TracerComparer<double>.Default),
        ("Result", TracerComparer<string>.Default)
    };

    private static readonly object[] OperationsColumnsAsObjects = OperationsColumns.Select(c => (object)c.Item1).ToArray();
}
