/*
 * Gives callers an ITracer whose event, operation and method-tracing calls do nothing, while plain
 * Trace calls still reach the manager through Tracer's static Trace helper whenever
 * IsTracingEnabled is true. Its method-call and operation factories return objects built with null
 * callbacks and empty names.
 */
using System;
using System.Diagnostics;

namespace ZenteRix.Diagnostics.Tracer.Internal;

internal sealed class NullTracer : ITracer
{
    private readonly ITracerManagerInternal tracerManager;

    public NullTracer(ITracerManagerInternal tracerManager, string category, string className, bool enabled)
    {
        this.tracerManager = tracerManager;
        this.Category = category;
        this.ClassName = className;
        // The constructor argument overrides the initializer's true, so the tracer starts in
        // whatever state the caller passes.
        this.IsTracingEnabled = enabled;
    }

    public string Category { get; }

    public string ClassName { get; }

    public bool IsTracingEnabled { get; set; } = true;

    public ITracerManager TracerManager => this.tracerManager;

    public void Dispose()
    {
    }

    public void AddEvent(string name, string format, params object[] args)
    {
    }

    public void EndOperation(string name, ITracerResult result, bool success)
    {
    }

    public void EnterMethod(string text, string callerName)
    {
    }

    public void ExitMethod(string text, bool success, string callerName)
    {
    }

    public void RemoveAllOperations()
    {
    }

    public void RemoveOperation(string name)
    {
    }

    public void ResetAllOperations()
    {
    }

    public void ResetOperation(string name)
    {
    }

    public void StartOperation(string name, string description, ITracerResult result)
    {
    }

    public void Trace(string format, params object[] args)
    {
        this.Trace(null, format, args);
    }

    public void Trace(string[]? additionalCategories, string format, params object[] args)
    {
        // The flag is checked on each call, so setting IsTracingEnabled later turns plain tracing
        // on or off for this tracer.
        if (this.IsTracingEnabled)
        {
            Tracer.Trace(this.tracerManager, this.Category, additionalCategories, format, args);
        }
    }

    public TracerMethodCall TraceMethodCall(Func<string> enterFunc, Func<string> exitFunc, string callerName)
    {
        // enterFunc and exitFunc are dropped and never invoked, so any text they would build is
        // never produced.
        return new TracerMethodCall(this, null, null, string.Empty);
    }

    public TracerMethodCall TraceMethodCall(string label, Func<string> enterFunc, Func<string> exitFunc, string callerName)
    {
        return new TracerMethodCall(this, null, null, string.Empty);
    }

    public TracerOperation TraceOperation(string name, string description, ITracerResult result, Func<string, ITracerResult>? resultFunc)
    {
        // The name, description, result and resultFunc are discarded; the returned operation gets
        // empty strings and null results.
        return new TracerOperation(this, string.Empty, string.Empty, null, null);
    }
}
