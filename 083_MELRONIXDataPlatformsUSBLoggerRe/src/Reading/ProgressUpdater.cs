/*
 * Turns fractional progress values into whole percents and acts only when the whole percent
 * changes. On a change it logs the new value and raises ProgressPercentageUpdated.
 */
using MELRONIX.DataPlatforms.Abstractions.Logging;
using MELRONIX.DataPlatforms.USB.Logger.Recorder.Abstraction;

namespace MELRONIX.DataPlatforms.USB.Logger.Recorder.Reading;

public class ProgressUpdater : IProgressUpdater
{
    private readonly ILogger logger;

    public ProgressUpdater(ILogger logger)
    {
        ProgressPercentage = 0;
        this.logger = logger;
    }

    public event EventHandler<int>? ProgressPercentageUpdated;

    public int ProgressPercentage { get; private set; }

    public void Report(double value)
    {
        // The cast truncates, so reports of 42.3 and then 42.9 both give 42 and the second is
        // ignored, while 43.0 fires again.
        if (ProgressPercentage == (int)value)
        {
            return;
        }

        ProgressPercentage = (int)value;
        logger.Info($"USB File Reading Progress: {ProgressPercentage}%");
        ProgressPercentageUpdated?.Invoke(this, ProgressPercentage);
    }
}
