namespace ZenteRix.Plugins.WaveformDisplay.Graphics
{
    /// <summary>
    /// Fixes which border side and slot each overlay uses. Items sharing a side and position share
    /// one cell, so several top texts sit in slot 0 together.
    /// </summary>
    internal static class BorderConstants
    {
        public const BorderSide CursorTextSide = BorderSide.Top;
        public const int CursorTextPosition = 0;
        public const BorderSide DebugTextSide = BorderSide.Top;
        public const int DebugTextPosition = 0;
        public const BorderSide EventMarkerSide = BorderSide.Bottom;
        /// <summary>
        /// Event markers take slot 1 on the bottom, leaving slot 0 to the timebase interval marker
        /// text.
        /// </summary>
        public const int EventMarkerPosition = 1;
        public const BorderSide GridIntervalTextSide = BorderSide.Top;
        public const int GridIntervalTextPosition = 0;
        public const BorderSide LivePausedTextSide = BorderSide.Top;
        public const int LivePausedTextPosition = 0;
        public const BorderSide ReferenceCursorTextSide = BorderSide.Top;
        public const int ReferenceCursorTextPosition = 0;
        public const BorderSide TimebaseIntervalMarkerTextSide = BorderSide.Bottom;
        public const int TimebaseIntervalMarkerTextPosition = 0;
        public const BorderSide YScaleLeftSide = BorderSide.Left;
        public const int YScaleLeftPosition = 0;
        public const BorderSide YScaleRightSide = BorderSide.Right;
        public const int YScaleRightPosition = 0;
    }

    /// <summary>
    /// These numeric values may be stored or compared, so keep them stable when adding members.
    /// </summary>
    internal enum BorderSide
    {
        Left = 0,
        Top = 1,
        Right = 2,
        Bottom = 3
    }

    internal enum EventProcessingStates
    {
        Add = 0,
        Ignore = 1,
        Skip = 2
    }

    /// <summary>
    /// Description texts serve as display names; renaming a member does not change what the user
    /// sees.
    /// </summary>
    public enum HighlightMode
    {
        [System.ComponentModel.Description("None")]
        None = 0,
        [System.ComponentModel.Description("Highlight")]
        Highlight = 1,
        [System.ComponentModel.Description("Flash")]
        Flash = 2,
        [System.ComponentModel.Description("Pulse")]
        Pulse = 3
    }

    enum Orientation
    {
        [System.ComponentModel.Description("Horizontal")]
        Horizontal,
        [System.ComponentModel.Description("Vertical")]
        Vertical
    }

    public enum TimeOption
    {
        [System.ComponentModel.Description("Clock Time")]
        ClockTime = 0,
        [System.ComponentModel.Description("Lap Time")]
        LapTime = 1
    }

    /// <summary>
    /// Values are single bits so they can be combined; new members need an unused bit.
    /// </summary>
    [System.Flags]
    internal enum UpdateMode
    {
        /// <summary>
        /// No flag
        /// </summary>
        None = 0,
        /// <summary>
        /// New refresh for file opened
        /// </summary>
        SceneInitialisation = 0x1,
        /// <summary>
        /// Parameter values need recalculating
        /// </summary>
        LegendValues = 0x2,
        /// <summary>
        /// Legend has moved off the displayed reference value / is in move mode so we need to tell the cursor graphics object to update the legend values
        /// </summary>
        UpdateReferenceColumn = 0x4,
        /// <summary>
        /// legend has reference column shown
        /// </summary>
        ReferenceColumnOn = 0x8,
        /// <summary>
        /// UpdateCursorText needs to be called
        /// </summary>
        CursorValue = 0x10,
        /// <summary>
        /// flag the circuit stripe items if about to move off screen
        /// </summary>
        CircuitStripe = 0x20,
        /// <summary>
        /// Turning the reference column on sets both the update and the shown bits; turning it off
        /// sets only the update bit, so ReferenceColumnOn is clear.
        /// </summary>
        EnableReferenceColumn = UpdateReferenceColumn | ReferenceColumnOn,
        DisableReferenceColumn = UpdateReferenceColumn
    }

    internal enum YScaleSide
    {
        None = 0,
        Left = 1,
        Right = 2
    }
}
