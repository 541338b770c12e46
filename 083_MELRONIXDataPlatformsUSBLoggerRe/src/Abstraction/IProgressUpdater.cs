/*
 * Progress sink for double values that also exposes an integer percentage and its change event.
 */
namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Abstraction;

public interface IProgressUpdater : IProgress<double>
{
    event EventHandler<int> ProgressPercentageUpdated;

    public int ProgressPercentage { get; }
}
