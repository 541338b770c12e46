/*
 * Reads and writes waveform configuration: the event tracking definition, the context menu and key
 * shortcut statistic level and its override flag, date notation, hiding the Windows cursor while
 * dragging the waveform cursor, grid scrolling, and the maximum number of parameters. Events
 * announce saves of the tracking definition and date notation, and value changes for grid
 * scrolling, cursor hiding and the parameter maximum.
 */
using System;

using ZenteRix.Api;
using ZenteRix.Plugins.WaveformDisplay.Models;
using ZenteRix.Api.Data;

namespace ZenteRix.Plugins.WaveformDisplay.Interfaces
{
    internal interface IWaveformConfigurationService
    {
        event EventHandler EventTrackingDefinitionSaved;
        event EventHandler DateNotationSaved;
        event EventHandler<ValueChangedEventArgs<bool>> GridScrollEnableChanged;
        event EventHandler<ValueChangedEventArgs<bool>> HideCursorWhenDraggingWaveformCursorChanged;
        event EventHandler<ValueChangedEventArgs<int>> MaximumNumberOfParamtersChanged;
        
        string GetEventTrackingDefinition();
        /// <summary>
        /// Returns a StatisticLevel, while the matching setter takes a string.
        /// </summary>
        StatisticLevel GetContextMenuAndKeyShortcutStatisticLevel();
        /// <summary>
        /// Returns a DateNotation, while SetDateNotation takes a string.
        /// </summary>
        DateNotation GetDateNotation();
        bool GetHideWindowsCursorWhenDraggingWaveformCursor();
        bool GetGridScrollingEnabled();
        int GetMaximumNumberOfParamters();
        bool GetOverrideContextMenuAndKeyShortcutStatisticLevel();

        void SetContextMenuAndKeyShortcutStatisticLevel(string value);
        void SetEventTrackingDefinition(string eventTrackingDefinition);
        void SetGridScrolling(bool enableGridScroll);
        void SetDateNotation(string updatedDateNotation);
        void SetHideCursorWhenDraggingWaveformCursor(bool hideCursorWhenDraggingWaveformCursor);
        void SetOverrideContextMenuAndKeyShortcutStatisticLevel(bool value);
        void SetMaximumNumberOfParameters(int maximumNumberOfParamters);
    }
}
