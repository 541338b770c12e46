/*
 * Converts a marker list item view model into a Marker. It uses the same field mapping as the
 * editor conversion, but it always builds a non-transient marker and reads properties from the
 * item itself.
 */
using ZenteRix.Plugins.MarkersEditor.Interfaces;
using ZenteRix.Plugins.MarkersEditor.Models;

namespace ZenteRix.Plugins.MarkersEditor.Extensions
{
    public static class MarkerViewModelExtensions
    {
        public static Marker ToDto(this IMarkerItemViewModel viewModel)
        {
            var marker = new Marker
            {
                StartTimestamp = viewModel.StartTime,
                EndTimestamp = viewModel.IsRange ? viewModel.EndTime : viewModel.StartTime,
                MarkerType = viewModel.MarkerType,
                Label = viewModel.Label,
                Description = viewModel.Description,
                MarkerGuid = viewModel.MarkerGuid
            };

            // A null property list leaves the marker with no added properties.
            if (viewModel.Properties != null)
            {
                foreach (var property in viewModel.Properties)
                {
                    marker.AddProperty(new MarkerProperty(property));
                }
            }
            
            return marker;
        }
        
    }
}
