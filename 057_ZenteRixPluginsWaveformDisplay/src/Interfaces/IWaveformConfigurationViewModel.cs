/*
 * Bindable configuration view model with settable cursor hiding, grid scrolling and maximum
 * parameter count, plus a LoadedCommand.
 */
using System.Windows.Input;

namespace ZenteRix.Plugins.WaveformDisplay.Interfaces
{
    internal interface IWaveformConfigurationViewModel
    {
        bool HideWindowsCursorWhenDraggingWaveformCursor { get; set; }

        bool IsGridScrollingEnabled { get; set; }

        int MaximumNumberOfParameters { get; set; }

        ICommand LoadedCommand { get; }
    }
}
