/*
 * Reads a value under a registry subkey path as a string; the result may be null.
 */
namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;

public interface IRegistryUtilities
{
    string? GetRegistryValueAsString(string subKeyPath, string key);
}
