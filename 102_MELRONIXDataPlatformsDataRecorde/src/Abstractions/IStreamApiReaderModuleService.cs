/*
 * Contract for a reader service with an initialise step and a stop step.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Abstractions;

internal interface IStreamApiReaderModuleService
{
    void Initialise();

    void Stop();
}
