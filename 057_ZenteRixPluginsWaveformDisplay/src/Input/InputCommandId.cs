/*
 * Holds fixed GUID identifiers for the waveform display's input commands. These cover zoom, cursor
 * modes, statistics, trace visibility and deletion, x-axis mapping, session visibility, docking,
 * debug, scatterplot and printing. Each is a static readonly Guid, parsed once when the class is
 * first used, so commands are compared by value rather than by name.
 */
using System;

namespace ZenteRix.Plugins.WaveformDisplay.Input
{
    internal static class InputCommandId
    {
        /// <summary>
        /// Anything that refers to a command by its GUID depends on these exact values. Changing
        /// one makes it a different command.
        /// </summary>
        public static readonly Guid CancelZoomBox = new("47B99077-0729-4AA0-8FA2-2DCE408BDB33");
        public static readonly Guid CopyLegend = new("2160A5A9-1098-4FB1-9D6D-5EA781F945CA");
        public static readonly Guid CycleXAxisMappingInstance = new("7667B321-4D04-4FC6-BCB3-A009FD790EB6");
        public static readonly Guid DeleteTrace = new("D20630F4-BA8E-438D-B052-17AFF607F931");
        public static readonly Guid HideShowTrace = new("4776D18C-8551-4B7F-9E07-30060C0E0625");
        public static readonly Guid MoveToPreviousSample = new("B9679CCA-4CC4-4FE6-B97B-7177164F1C80");
        public static readonly Guid MoveToNextSample = new("C185BB95-57BC-4DBD-8BFF-F9189ED20746");
        public static readonly Guid ShowDisplayProperties = new("4FE0CC26-7618-4EDB-9450-8D55AB28A18E");
        public static readonly Guid SelectAll = new("D4AE82D0-87A3-4DD8-A5E7-9567FBF4238B");
        /// <summary>
        /// The four cursor selections are Hidden, Crosshair, Gradient and Value. The last three
        /// match the CursorMode values that CursorLines checks when it draws.
        /// </summary>
        public static readonly Guid SelectHiddenCursor = new("1EE82B52-06AE-471B-8BF1-E486EE4D0E12");
        public static readonly Guid SelectCrosshairCursor = new("8210CBB8-E224-42AA-8ACC-3E12C96EB542");
        public static readonly Guid SelectGradientCursor = new("33FD2341-FD04-4C06-8FF2-94643DF90044");
        public static readonly Guid SelectValueCursor = new("AE5D0308-F136-45AA-B93D-FA1F8A960F04");
        public static readonly Guid SetXAxisMappingInstanceAllDisplays = new("66324AA7-93EA-4AB8-B51E-A3CF02F6EF66");
        /// <summary>
        /// This one is written with braces. The Guid string constructor accepts that form as well
        /// as the bare hyphenated form, and both parse to an ordinary Guid.
        /// </summary>
        public static readonly Guid SetXAxisMappingInstancePageDisplays = new("{1407B3C7-EA89-4428-9E19-C2C7D5C1F7BD}");
        public static readonly Guid ShowDebug = new("CC96A6A2-B650-4802-92C7-6022C1CBB807");
        public static readonly Guid ShowScatterplot = new("6A83422F-D59F-4E9B-BADD-5172C0D0D97E");
        public static readonly Guid ShowStatistics = new("536E330B-C374-463F-9318-411658AA7EFA");
        /// <summary>
        /// Delta, Max, Min, Mean and StdDev are separate commands from ShowStatistics above them.
        /// </summary>
        public static readonly Guid StatisticsDelta = new("3AD4425A-B762-4A61-9891-E3074CB87BEE");
        public static readonly Guid StatisticsMax = new("3B8501CC-D75A-41D2-A07A-73A50B364F6D");
        public static readonly Guid StatisticsMin = new("1558EF76-42F7-4184-AE6B-37FF9A6BBEBA");
        public static readonly Guid StatisticsMean = new("48AADB67-459B-474C-A05C-2794259A01B7");
        public static readonly Guid StatisticsStdDev = new("8470035B-09B0-4A4B-8B0A-6BA4F09CF25F");
        public static readonly Guid ToggleReferenceMode = new("7B0E88D0-241D-46A1-B785-D0813C4775A1");
        /// <summary>
        /// ZoomBox and CancelZoomBox work alongside ZoomIn, ZoomOut, UndoZoom and UndoAllZoom. Each
        /// has its own identifier.
        /// </summary>
        public static readonly Guid ZoomIn = new("71A03F04-1BF8-4132-B01D-AF03FADB4F2B");
        public static readonly Guid ZoomOut = new("1FAD2194-094E-4987-88B3-5F67BF78A27B");
        public static readonly Guid UndoZoom = new("1A87D152-C6BC-4E76-A9CC-461777508D17");
        public static readonly Guid UndoAllZoom = new("80D742A3-23B3-44D9-8CB7-6A5A99257111");
        public static readonly Guid ZoomBox = new("8B617696-719F-44BF-8E01-30C5DE816D6B");
        public static readonly Guid ToggleSessionVisibility = new("8015E62C-9FCC-4653-B51C-BF68EE4012FF");
        public static readonly Guid SetZeroTimeReference = new("BA3DF10B-D31E-4E29-9B05-0C5972B29D87");
        public static readonly Guid ShowDockingArea = new("9A009503-3A33-49F7-9BC3-C29BCF590310");
        public static readonly Guid Print = new("DCC80DB1-5554-4610-9592-289C338A4318");
        public static readonly Guid PrintPreview = new("73B56606-6AB2-4A1A-855C-8D16F739C56B");
    }
}
