/*
 * Contract for a view model holding a settable IRecorder reference.
 */
using ZenteRix.Api.Recorders;

namespace ZenteRix.Plugins.SessionBrowser.Interfaces
{
    internal interface IRecorderInstanceViewModel
    {
        IRecorder Recorder { get; set; }
    }
}
