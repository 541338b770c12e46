using System.ComponentModel;

namespace ZenteRix.Plugins.Circuit.Common;

/// <summary>
///     Service to cache circuit definition files
/// </summary>
public interface ICircuitService
{
    /// <summary>
    ///     The circuits directory, which is with respect to your IConfigurationService's per-locale directory
    /// </summary>
    string CircuitsLocation { get; }

    /// <summary>
    ///     Returns true if circuit file loading is in progress
    /// </summary>
    bool IsBusy { get; }

    /// <summary>
    ///     The name of the Xaxis mapping to use, mapping will be added to the given Xaxis before the circuit is run
    /// </summary>
    string? WorkbookXAxisMappingName { get; set; }

    /// <summary>
    ///     Fires whenever a cached circuit is changed
    /// </summary>
    event EventHandler<CircuitData> CircuitChanged;

    /// <summary>
    ///     Fires whenever the cached circuit collection changes
    /// </summary>
    event EventHandler CircuitCollectionChanged;

    /// <summary>
    ///     Fires whenever the workbook X-Axis mapping name changes
    /// </summary>
    event EventHandler WorkbookXAxisMappingChanged;

    /// <summary>
    ///     Returns the CircuitData for the given file name
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    CircuitData GetCircuitByFile(string path);

    /// <summary>
    ///     Returns the list of cached circuits
    /// </summary>
    /// <returns></returns>
    IList<CircuitData> GetCircuits();

    /// <summary>
    ///     Adds the given circuit name to the cached circuit collection.
    /// </summary>
    /// <param name="path"></param>
    /// <param name="notify">True to notify CircuitCollectionChanged.</param>
    void AddCircuit(string path, bool notify);

    /// <summary>
    ///     Returns the Circuit definition for the given file name
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    Circuit LoadCircuit(string path);

    /// <summary>
    ///     Saves the given circuit to the given file name
    /// </summary>
    /// <param name="path"></param>
    /// <param name="circuit"></param>
    /// <returns></returns>
    bool Save(string path, Circuit circuit);

    /// <summary>
    ///     Background preload circuit files
    /// </summary>
    void LoadFiles(object? sender, DoWorkEventArgs e);
}
