/*
 * Produces new keys, either as strings or as unsigned 64-bit integers.
 */
namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Processing.Abstraction;

internal interface IKeyGeneratorService
{
    string GenerateStringKey();
    ulong GenerateUlongKey();
}
