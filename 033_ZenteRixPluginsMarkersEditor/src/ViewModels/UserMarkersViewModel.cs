/*
 * Shows markers of type "MARKER" and creates new ones at the session's current point, each with a
 * default label numbered so that it does not repeat a default label already in the list.
 */
using System.Linq;
using System.Text.RegularExpressions;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Presentation.Dialogs;
using ZenteRix.Plugins.MarkersEditor.Interfaces;
using ZenteRix.Plugins.MarkersEditor.Models;
using ZenteRix.Plugins.MarkersEditor.Properties;

namespace ZenteRix.Plugins.MarkersEditor.ViewModels
{
    internal sealed class UserMarkersViewModel: MarkersViewModel, IUserMarkersViewModel
    {
        private const string NewMarkerDefaultLabel = "New Marker";

        public UserMarkersViewModel(IMarkerEditorViewModel markerEditor, ILogger logger, IDialogProvider dialogProvider) : base(markerEditor, logger, dialogProvider)
        {
        }

        protected override string SupportedMarkerType => "MARKER";

        protected override Marker CreateNewMarker()
        {
            var label = NewMarkerDefaultLabel;
            var time = CompositeSession.Point;

            // Matches labels that are exactly the default label, or the default label followed by
            // a space and a number in parentheses; all other labels are ignored.
            var matches = Items
                .Select(i => Regex.Match(i.Label, $"^{NewMarkerDefaultLabel}(?: \\((\\d+)\\))?$"))
                .Where(m => m.Success)
                .ToList();

            if (matches.Any())
            {
                // The bare label counts as 0, so the new number is one more than the highest. With
                // "New Marker" and "New Marker (3)" present, the result is "New Marker (4)"; with
                // only "New Marker", it is "New Marker (1)".
                var highestValue = matches.Select(m =>
                        int.TryParse(m.Groups[1].Value, out var num) ? num : 0)
                    .Max();

                label += $" ({highestValue + 1})";
            }

            // Start and end are both set to the current point, so the new marker begins with equal
            // start and end times.
            return new Marker
            {
                StartTimestamp = time,
                EndTimestamp = time,
                Label = label,
                MarkerType = SupportedMarkerType
            };
        }

        protected override string DeleteMarkerConfirmationMessage => Resources.DeleteUserMarkerConfirmationMessage;
    }
}
