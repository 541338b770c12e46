/*
 * Creates a composite session item view model that uses the given lap marker factory and no other
 * dependencies.
 */
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation;

using Autofac;


namespace ZenteRix.Plugins.F1Timeline.ViewModel
{
    class CompositeSessionItemViewModelFactory : ICompositeSessionItemViewModelFactory
    {
        public ICompositeSessionItemViewModel Create(ILapMarkerViewModelFactory lapMarkerFactory)
        {
            return new CompositeSessionItemViewModel(lapMarkerFactory);
        }
    }
}
