/*
 * Live or paused text graphics item, refreshed from session point data through UpdatePointData.
 */
using ZenteRix.Graphics.Api.Interfaces;
using ZenteRix.Plugins.WaveformDisplay.Models;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface ILivePausedText : IGraphicsItem
    {
        void UpdatePointData(SessionPointData pointData);
    }
}
