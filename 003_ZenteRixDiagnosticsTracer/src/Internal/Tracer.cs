/*
 * Forwards one category's tracing calls to an internal tracer manager, passing itself as the
 * source so the manager can attribute events, operations and method entries and exits to it.
 * Messages are formatted here only when arguments are given. Method-call and operation scopes are
 * returned as TracerMethodCall and TracerOperation objects that hold the callbacks. Dispose
 * unregisters the tracer from the manager. The static Trace helper is also used by NullTracer, so
 * both build category lists the same way.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using ZenteRix.Diagnostics.Tracer.Internal;

namespace ZenteRix.Diagnostics.Tracer.Internal;

internal sealed class Tracer : ITracer
{
    private readonly ITracerManagerInternal tracerManager;

    /// <summary>
    /// Guards Dispose so RemoveTracer is called at most once per instance, however often Dispose
    /// runs.
    /// </summary>
    private bool isDisposed;

    public Tracer(ITracerManagerInternal tracerManager, string category, string className, bool enabled = true)
    {
        this.tracerManager = tracerManager;
        this.Category = category;
        this.ClassName = className;
        this.IsTracingEnabled = enabled;
    }

    public string Category { get; }

    public string ClassName { get; }

    public bool IsTracingEnabled { get; set; } = true;

    public ITracerManager TracerManager => this.tracerManager;

    public void Dispose()
    {
        if (isDisposed)
        {
            return;
        }
        isDisposed = true;
        this.tracerManager.RemoveTracer(this);
    }

    public void AddEvent(string name, string format, params object[] args)
    {
        // With no arguments the format passes through unformatted, so braces in a literal message
        // don't make string.Format throw; with arguments, a format that doesn't match them throws
        // FormatException here.
        var str = (args.Length > 0) ? string.Format(format, args) : format;
        this.tracerManager.AddEvent(this, name, str);
    }

    public void EndOperation(string name, ITracerResult result, bool success)
    {
        this.tracerManager.EndOperation(this, name, result, success);
    }

    public void EnterMethod(string text, [CallerMemberName] string callerName = "")
    {
        // The compiler fills callerName with the calling member's name, and ClassName completes
        // the location reported to the manager.
        this.tracerManager.EnterMethod(this, this.ClassName, callerName, text);
    }

    public void ExitMethod(string text, bool success, [CallerMemberName] string callerName = "")
    {
        this.tracerManager.ExitMethod(this, this.ClassName, callerName, text, success);
    }

    public void RemoveAllOperations()
    {
        // The all-operations and single-operation variants make the same manager call and differ
        // only in passing String.Empty as the name.
        this.tracerManager.RemoveOperation(this, String.Empty);
    }

    public void RemoveOperation(string name)
    {
        this.tracerManager.RemoveOperation(this, name);
    }

    public void ResetAllOperations()
    {
        this.tracerManager.ResetOperation(this, String.Empty);
    }

    public void ResetOperation(string name)
    {
        this.tracerManager.ResetOperation(this, name);
    }

    public void StartOperation(string name, string description, ITracerResult result)
    {
        this.tracerManager.StartOperation(this, name, description, result);
    }

    public void Trace(string format, params object[] args)
    {
        this.Trace(null, format, args);
    }

    public void Trace(string[]? additionalCategories, string format, params object[] args)
    {
        // A disabled tracer returns before formatting, so its arguments are never formatted.
        if (!this.IsTracingEnabled)
        {
            return;
        }
        Trace(this.tracerManager, this.Category, additionalCategories, format, args);
    }

    public TracerMethodCall TraceMethodCall(Func<string> enterFunc, Func<string> exitFunc, [CallerMemberName] string callerName = "")
    {
        return new TracerMethodCall(this, enterFunc, exitFunc, callerName);
    }

    public TracerMethodCall TraceMethodCall(string label, Func<string> enterFunc, Func<string> exitFunc, [CallerMemberName] string callerName = "")
    {
        // Example: a call from Load with label "retry" is traced under the name "Load:retry".
        var tracingName = callerName + ":" + label;
        return new TracerMethodCall(this, enterFunc, exitFunc, tracingName);
    }

    public TracerOperation TraceOperation(string name, string description, ITracerResult result, Func<string, ITracerResult>? resultFunc)
    {
        return new TracerOperation(this, name, description, result, resultFunc);
    }

    public static void Trace(ITracerManagerInternal tracerManager, string category, string[]? additionalCategories, string format, object[] args)
    {
        var str = (args.Length > 0) ? string.Format(format, args) : format;
        if (additionalCategories != null)
        {
            // The primary category comes first, then the extras in order: "Net" with {"Io","Db"}
            // gives {"Net","Io","Db"}. The capacity is preset to that final count.
            var categories = new List<string>(additionalCategories.Length + 1) { category };
            categories.AddRange(additionalCategories);
            tracerManager.Trace(categories.ToArray(), str);
        }
        else
        {
            // Only a null array takes the single-category overload; an empty array still goes
            // through the array path, with just the primary category.
            tracerManager.Trace(category, str);
        }
    }
}
