/*
 * Runs and stops a pipeline for the Stream API reader module.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.StreamAPI.Reader.Pipelining
{
    public interface IStreamApiReaderModulePipelineRunner
    {
        #region Method

        void Run();

        void Stop();

        #endregion
    }
}
