/*
 * Contract for receiving dropped file paths together with the modifier-key and mouse-button state
 * at the moment of the drop.
 */
using System.Windows;

namespace ZenteRix.Plugins.VideoDisplay.Interfaces
{
    public interface IFileDragDropTarget
    {
        void OnFileDrop(string[] filepaths, DragDropKeyStates dragDropKeyStates);
    }
}
