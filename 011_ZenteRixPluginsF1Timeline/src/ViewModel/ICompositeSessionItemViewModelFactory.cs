/*
 * Factory contract that builds a composite session item view model from a lap marker view model
 * factory.
 */
using ZenteRix.Plugins.F1Timeline.CanvasManagerAndItems;

namespace ZenteRix.Plugins.F1Timeline.ViewModel
{
    internal interface ICompositeSessionItemViewModelFactory
    {
        ICompositeSessionItemViewModel Create(
            ILapMarkerViewModelFactory lapMarkerFactory);
    }
}
