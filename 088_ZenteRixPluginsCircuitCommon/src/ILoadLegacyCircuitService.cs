namespace ZenteRix.Plugins.Circuit.Common;

/// <summary>
/// <para>
/// Defines an interface for accessing legacy model 4.0 circuit files.
/// </para>
/// <para>
/// This interface should not be used for newer implementations, the purpose of this interface is
/// to access legacy file formats of model types which are no longer supported.
/// </para>
/// </summary>
public interface ILoadLegacyCircuitService
{
    /// <summary>
    /// Tries to load the specified circuit from legacy file formats.
    /// </summary>
    /// <param name="filename">The name of the file to load.</param>
    /// <param name="model">Set to the loaded object if file at path successfully loads, otherwise null.</param>
    /// <returns>True if a legacy file format was found at the specified path for the circuit with the specified model version.</returns>
    bool TryLoad(string filename, out Circuit? model);
}
