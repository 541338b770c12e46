/*
 * Describes the state for editing a single marker: time and distance bounds, the two positions,
 * the range flag, and reset and set-to-current commands, tied to a session and an x-axis mapping.
 * ToDto reads this state to build the Marker.
 */
using System;
using System.Windows.Input;
using ZenteRix.Api.AxisMapping;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Plugins.MarkersEditor.Interfaces
{
    public interface IMarkerEditorViewModel
    {
        ICompositeSessionController CompositeSession { get; set; }
        string Description { get; set; }
        double EndDistance { get; set; }
        long EndTime { get; set; }
        string EndTimeOrDistanceLabel { get; }
        bool IsGenericXAxisMode { get; }
        bool IsModified { get; }
        bool IsRange { get; set; }
        bool IsValid { get; }
        bool IsVisible { get; set; }
        string Label { get; set; }
        /// <summary>
        /// The item being edited. ToDto reads its IsTransient flag and Properties, and it tolerates
        /// null here.
        /// </summary>
        IMarkerItemViewModel Marker { get; set; }
        /// <summary>
        /// Read-only through this interface, so the identity copied into the produced Marker cannot
        /// be changed by an editor client.
        /// </summary>
        Guid MarkerGuid { get; }
        double MaxAllowedDistance { get; }
        long MaxAllowedTime { get; }
        double MinAllowedDistance { get; }
        long MinAllowedTime { get; }
        ICommand ResetToDefaultCommand { get; }
        ICommand SetToCurrentCommand { get; }
        double StartDistance { get; set; }
        long StartTime { get; set; }
        string StartTimeOrDistanceLabel { get; }
        IXAxisMappingInstance XAxisMappingInstance { get; set; }
        string MarkerType { get; }

        bool IsEditable { get; }
    }
}
