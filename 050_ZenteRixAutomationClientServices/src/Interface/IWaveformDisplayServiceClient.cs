using System.Runtime.InteropServices;
using ZenteRix.Automation.Api.Models;

namespace ZenteRix.Automation.Client.Services.Interface
{
    /// <summary>
    /// Waveform display interface
    /// </summary>
    [ComVisible(true)]
    [Guid("1aa1292f-5108-40a2-810b-a04b173c4cfd")]
    public interface IWaveformDisplayServiceClient
    {
        /// <summary>
        /// Gets all the parameters in a waveform.
        /// </summary>
        /// <param name="displayId">Unique identifier to identify the waveform.</param>
        /// <returns>Returns all the waveform parameters in a waveform.</returns>
        WaveformDisplayParameter[] GetWaveformDisplayParameters(ObjectId displayId);
    }
}
