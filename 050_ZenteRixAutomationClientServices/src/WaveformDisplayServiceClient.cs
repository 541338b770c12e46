/*
 * Exposes to COM a single call that fetches the waveform-display parameters of a display by
 * ObjectId and forwards it to the service.
 */
using System.Runtime.InteropServices;
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Automation.Client.Services.Interface;

namespace ZenteRix.Automation.Client.Services
{
    /// <summary>
    /// ClassInterfaceType.None means COM clients see no generated class interface, only the members
    /// of IWaveformDisplayServiceClient, which is named as the default interface.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IWaveformDisplayServiceClient))]
    [ComVisible(true)]
    [Guid("fb43c6de-7b51-4c88-8f9a-95304d5bf25b")]
    [ProgId("ATLAS10.WaveformDisplayServiceClient")]
    public sealed class WaveformDisplayServiceClient : AutomationServiceClientNoCallbackBase<WaveformDisplayServiceClient, IWaveformDisplayService>, IWaveformDisplayServiceClient
    {
        public WaveformDisplayParameter[] GetWaveformDisplayParameters(ObjectId displayId)
        {
            return AutomationService.GetWaveformDisplayParameters(displayId);
        }
    }
}
