/*
 * Converts the marker editor's view model into a Marker data object. Timestamps, label, type,
 * description and identity come from the editor's own fields. Whether the result is transient, and
 * which properties it carries, come from the wrapped marker item, if there is one.
 */
using ZenteRix.Plugins.MarkersEditor.Interfaces;
using ZenteRix.Plugins.MarkersEditor.Models;

namespace ZenteRix.Plugins.MarkersEditor.Extensions
{
    public static class MarkerEditorViewModelExtensions
    {
        public static Marker ToDto(this IMarkerEditorViewModel viewModel)
        {
            Marker marker;

            // Only a wrapped marker flagged as transient produces a transient marker. A null
            // Marker or a non-transient one takes the plain object-initializer path.
            if(viewModel.Marker?.IsTransient == true)
            {
                marker = Marker.CreateTransientMarker(viewModel.StartTime, RangeEndTimestamp(viewModel.IsRange, viewModel.EndTime, viewModel.StartTime),
                    viewModel.Label, viewModel.MarkerType, viewModel.Description, viewModel.MarkerGuid);
            }
            else
            {
                marker = new Marker
                {
                    StartTimestamp = viewModel.StartTime,
                    EndTimestamp = RangeEndTimestamp(viewModel.IsRange, viewModel.EndTime, viewModel.StartTime),
                    MarkerType = viewModel.MarkerType,
                    Label = viewModel.Label,
                    Description = viewModel.Description,
                    MarkerGuid = viewModel.MarkerGuid
                };
            }
            
            // Properties are copied from the wrapped marker item, not from the editor, and each
            // one is wrapped in a new MarkerProperty. A null Marker or a null list adds nothing.
            if (viewModel.Marker?.Properties != null)
            {
                foreach (var property in viewModel.Marker.Properties)
                {
                    marker.AddProperty(new MarkerProperty(property));
                }
            }

            return marker;
        }

        /// <summary>
        /// A point marker collapses its end onto its start. For example, start 100 and end 250 with
        /// isRange false gives an end of 100.
        /// </summary>
        private static long RangeEndTimestamp(bool isRange, long endTime, long startTime) => isRange ? endTime : startTime;
    }
}
