/*
 * Answers whether display processing should run for a composite session container controller.
 */
namespace ZenteRix.Plugins.WaveformDisplay.Interfaces
{
    internal interface ISessionValidator
    {
        /// <summary>
        /// Same shape as the shouldDisplayProcessingExecute delegate passed to
        /// IWaveformFactory.CreateLegendViewModel.
        /// </summary>
        bool ShouldDisplayProcessingExecute(ZenteRix.Api.Data.Sessions.ICompositeSessionContainerController compositeSessionContainerController);
    }
}
