namespace ZenteRix.Plugins.Circuit.Common;
/// <summary>
/// Service interface used to store and retrieve data contracts to and from files.
/// </summary>
public interface IDataContractPersistenceService
{
    /// <summary>
    /// Tries to load the specified data contract type from file.
    /// </summary>
    /// <typeparam name="T">The data contract type to load from file.</typeparam>
    /// <param name="path">The path to the file to load.</param>
    /// <param name="model">Set to the loaded object if file at path successfully loads, otherwise null.</param>
    /// <returns>True if the file at the specified path was successfully loaded, otherwise False.</returns>
    bool TryLoad<T>(string path, out T? model);

    /// <summary>
    /// Tries to save the specified data contract type to file.
    /// </summary>
    /// <typeparam name="T">The data contract type to save to file.</typeparam>
    /// <param name="path">The path to where the model should be saved.</param>
    /// <param name="model">The model to be saved.</param>
    /// <returns>True if the file at the specified path was successfully saved, otherwise False.</returns>
    bool TrySave<T>(string path, T model);
}
