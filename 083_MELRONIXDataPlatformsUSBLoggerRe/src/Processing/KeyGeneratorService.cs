using MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing;

/// <summary>
/// Number keys count up from 1, so each is unique for the life of the instance; string keys are
/// new GUIDs.
/// </summary>
internal sealed class KeyGeneratorService : IKeyGeneratorService
{
    private long lastKey;

    public string GenerateStringKey() => Guid.NewGuid().ToString();

    public ulong GenerateUlongKey() => (ulong)Interlocked.Increment(ref lastKey);
}
