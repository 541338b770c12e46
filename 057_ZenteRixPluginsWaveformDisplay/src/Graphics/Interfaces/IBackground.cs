using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Graphics.Api.Interfaces;

namespace ZenteRix.Plugins.WaveformDisplay.Graphics.Interfaces
{
    internal interface IBackground : IGraphicsItem
    {
		/// <summary>
		/// Method called to set the background image information for the Background graphic object
		/// </summary>
		/// <param name="imageFilePath">The path to the image</param>
		/// <param name="showImage">A boolean indicating whether the image should be shown</param>
		/// <param name="offsetLeft">The X coordinate of the graph</param>
		/// <param name="offsetTop">The Y coordinate of the graph</param>
		/// <param name="logger">The ILogger the scene was created with</param>
		/// <param name="signalBus">The ISignalBus the scene was created with</param>
		void SetBackgroundImage(string imageFilePath, bool showImage, int offsetLeft, int offsetTop, ILogger logger, ISignalBus signalBus);
    }
}
