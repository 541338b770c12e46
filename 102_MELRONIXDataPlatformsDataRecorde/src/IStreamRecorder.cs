/*
 * Exposes a stream recorder that is started and later stopped.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader;

public interface IStreamRecorder
{
    #region Methods

    void Start();

    void Stop();

    #endregion
}
