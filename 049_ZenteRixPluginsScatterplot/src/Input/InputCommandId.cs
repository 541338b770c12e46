/*
 * Holds fixed GUIDs, one per scatterplot input command: deleting a parameter, cursor and trace
 * visibility, showing properties and debug output, zoom steps and history, and printing. Comparing
 * a command's ID against these fields tells which action was requested, so the values must stay
 * the same for any code that stores or compares them.
 */
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Plugins.Scatterplot.Input
{
    internal static class InputCommandId
    {
        /// <summary>
        /// Declared static readonly rather than const, because C# does not allow Guid constants;
        /// each value is parsed once when the class is first used.
        /// </summary>
        public static readonly System.Guid DeleteParameter = new System.Guid("CDAA19FE-F2C2-4B72-80F7-5985CFC76DBC");
        public static readonly System.Guid HideShowCursor = new System.Guid("1EE82B52-06AE-471B-8BF1-E486EE4D0E12");
        public static readonly System.Guid ToggleReferenceCursor = new System.Guid("6EE34D68-3E6B-47E3-86D3-A81941FB2EC8");
        public static readonly System.Guid ShowDisplayProperties = new System.Guid("37EB66CC-5ECD-49A3-B630-963487563435");
        public static readonly System.Guid ShowParameterProperties = new System.Guid("A6A774A0-C8F5-4359-A2AC-0C8076D143DC");
        public static readonly System.Guid HideShowTrace = new System.Guid("665968D0-9901-473C-9879-E8AF2AD58500");
        /// <summary>
        /// This one and the next two identify the zoom-history commands: undo one zoom, undo all
        /// zooms, and redo.
        /// </summary>
        public static readonly System.Guid UndoZoom = new System.Guid("1A87D152-C6BC-4E76-A9CC-461777508D17");
        public static readonly System.Guid UndoAllZooms = new System.Guid("E91EA30E-F50C-4655-BCA3-BBA9A2F97740");
        public static readonly System.Guid RedoZoom = new System.Guid("155DCAF3-2EE7-4C42-B368-183DB2868898");
        public static readonly System.Guid ShowDebug = new System.Guid("0A00F75F-A96C-4CCA-B2AE-116FD5E23EE4");
        /// <summary>
        /// Single zoom-in and zoom-out steps, kept separate from the zoom-history commands above.
        /// </summary>
        public static readonly System.Guid ZoomIn = new System.Guid("EBADAAAC-63D5-4ACF-BDF4-98D1E47EE413");
        public static readonly System.Guid ZoomOut = new System.Guid("573CFEF0-F531-40A9-A1FC-E149384B0F71");
        public static readonly System.Guid Print = new System.Guid("2F5225AB-AA43-4177-9D5B-E0800EB63DCB");
        public static readonly System.Guid PrintPreview = new System.Guid("134580A2-C5DE-4ACD-BDC5-F073B93F57A7");
    }
}
