using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.Circuit.Common;
/// <summary>
/// Each value names a reason why circuit resolution failed.
/// </summary>
public enum CircuitResolutionErrors
{
    UnknownError,
    NoSessionController,
    NoSessionLocationParameter,
    NoMatchingSessionCircuits,
    NoMatchingSessionSummaryCircuits
}

public interface ICircuitInformationProvider
{
    event EventHandler<CircuitInformationEventArgs> CircuitInformationRefreshed;
    event EventHandler CircuitInformationUnresolved;
    event EventHandler CircuitInformationReset;

    void ClearCache();
    void Reset();

    /// <summary>
    /// Errors are added to the caller's list through ref, so one list can collect the reasons from
    /// several resolution attempts. When this returns false, circuit carries no result.
    /// </summary>
    bool TryGetCircuitForCompositeSession(
        ICompositeSessionController compositeSessionController,
        string circuitResolutionName,
        out CircuitData? circuit,
        ref IList<CircuitResolutionErrors> errors);

    bool TryGetCircuitNameForCompositeSession(
        ICompositeSessionController compositeSessionController,
        string circuitResolutionName,
        out string? circuitName);

    /// <summary>
    /// This resolves from the session summary rather than from a named resolution entry, and
    /// reports failures through the same error list.
    /// </summary>
    bool TryGetCircuitForSessionSummary(
        ICompositeSessionController compositeSessionController,
        out CircuitData? circuit,
        ref IList<CircuitResolutionErrors> errors);

    string? GlobalCircuitDefinition { get; }
    string? GetCircuitPathByDisplayName(string circuitDisplayName);

    /// <summary>
    /// This value comes from the IoC setup code. This plugin must be provided a solution-specific parameter name
    /// from which to retrieve a session's EosReference document info (for TMC sessions), which is in turn, used
    /// to resolve the circuit. It's like an indirect reference into the combination of session locations, circuit definitions,
    /// and [optionally] single session circuit definitions.
    /// </summary>
    string? EosReferenceParameter { get; }
}
