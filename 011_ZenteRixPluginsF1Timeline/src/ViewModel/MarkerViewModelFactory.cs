/*
 * Chooses the view model for a marker by resolving an IMarkerViewModelFactory registered in the
 * Autofac container under the marker's type name. When none is registered, it falls back to the
 * plain MarkerViewModel.
 */
using Autofac;

using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.F1Timeline.Helpers;

namespace ZenteRix.Plugins.F1Timeline.ViewModel
{
    internal class MarkerViewModelFactory : IMarkerViewModelFactory
    {
        private static readonly EmptyMarker SeparatorMarker = new(WellKnownMarkers.SeparatorMarkerGuid);

        public MarkerViewModelFactory(IComponentContext container)
        {
            this.container = container;
        }

        public MarkerViewModel Create(ICompositeSessionController compositeSession, ISessionController session, IMarker marker)
        {
            var resolvedMarkerFactory = container.ResolveOptionalNamed<IMarkerViewModelFactory>(marker.MarkerType);

            return resolvedMarkerFactory != null
                ? resolvedMarkerFactory.Create(compositeSession, session, marker)
                : new MarkerViewModel(compositeSession, marker);
        }

        public static MarkerSeparatorViewModel CreateMarkerSeparatorViewModel()
        {
            // Built with no composite session, which works because the separator's OnSelected does
            // nothing. Every separator shares one static placeholder marker.
            return new MarkerSeparatorViewModel(null, SeparatorMarker);
        }

        private readonly IComponentContext container;
    }
}
