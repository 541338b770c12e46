/*
 * Manages selection of points: deselect one or all, and select with a SelectionMode. Last is an
 * ISelectablePoint.
 */
using ZenteRix.Plugins.WaveformDisplay.Models;

namespace ZenteRix.Plugins.WaveformDisplay.Interfaces
{
    internal interface ISelectionManager
    {
        // properties
        ISelectablePoint Last { get; }

        // methods
        void Deselect(ISelectablePoint selectablePoint);
        void DeselectAll();
        void Select(ISelectablePoint selectablePoint, SelectionMode selectionMode);
        /// <summary>
        /// Mouse down and mouse up toggles are separate calls, each taking the point and a
        /// SelectionMode.
        /// </summary>
        void ToggleMouseDownAction(ISelectablePoint selectablePoint, SelectionMode selectionMode);
        void ToggleMouseUpAction(ISelectablePoint selectablePoint, SelectionMode selectionMode);
    }
}
