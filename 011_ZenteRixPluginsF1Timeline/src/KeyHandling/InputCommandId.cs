/*
 * Fixed GUIDs naming ten timeline input commands: zoom, lap stepping, cursor lap, the three range
 * selections and jumps to session start and end.
 */
namespace ZenteRix.Plugins.F1Timeline.KeyHandling
{
    using System;

    internal static class InputCommandId
    {
        /// <summary>
        /// Each Guid is parsed once at type initialisation, so every read returns the same value
        /// and equality checks against these fields compare by value.
        /// </summary>
        public static readonly Guid ZoomIn = new Guid("861FE5C8-DBBB-45CB-BC3E-AF2DC233BA09");
        public static readonly Guid ZoomOut = new Guid("FBF8E73D-1343-46FD-93F1-CEAED3745016");
        public static readonly Guid NextLap = new Guid("7B627F1B-16EC-44D4-B7A3-F70BEFCBB109");
        public static readonly Guid PreviousLap = new Guid("201ADB3F-FB03-449D-A1C2-372120CADE99");
        public static readonly Guid CursorLap = new Guid("556FB806-355B-4129-9940-E9E8C44E2D1C");
        public static readonly Guid FastestLap = new Guid("AA6C83CA-B676-45A6-B250-C53882F4E122");
        public static readonly Guid AllLaps = new Guid("7D9C629F-3E98-4E4C-A227-E151A4A6C8C5");
        public static readonly Guid TimedLaps = new Guid("E25B8404-E133-4D36-B5F0-AD24E8DFAAAC");
        public static readonly Guid SessionStart = new Guid("DCA40FD5-CC6F-45A2-85A8-387C48A93AE8");
        public static readonly Guid SessionEnd = new Guid("FAFD01FE-CE52-42E4-B58A-21619BEF64D8");
    }
}
