/*
 * Read-only contract for a marker row in the GoTo view, exposing its identity, text, start and end
 * times, type and property list.
 */
using ZenteRix.Api.Data;
using System.Collections.Immutable;

namespace ZenteRix.Plugins.GoTo.ViewModels.MarkerItems
{
    public interface IGoToMarkerItemViewModel : IGotoMarkerItemViewModelBase
    {
        #region Public Properties

        string Description { get; }

        long EndTime { get; }

        bool IsRange { get; }

        string Label { get; }

        System.Guid MarkerGuid { get; }

        long StartTime { get; }

        string MarkerType { get; }
        /// <summary>
        /// ImmutableList means callers cannot add or remove properties through this interface.
        /// </summary>
        ImmutableList<IMarkerProperty> Properties { get; }
        long Duration { get; }

        #endregion Public Properties
    }
}
