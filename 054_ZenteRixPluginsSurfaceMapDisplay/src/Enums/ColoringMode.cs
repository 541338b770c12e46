namespace ZenteRix.Plugins.SurfaceMapDisplay.Enums
{
    using System.ComponentModel;

    // DO NOT CHANGE THIS ENUMERATION - it is used as an application preference
    internal enum ColoringMode
    {
        /// <summary>
        /// The Description text is what is shown for each choice. The members are persisted, so
        /// their order must stay fixed.
        /// </summary>
        [Description("Gradient")]
        Gradient,

        [Description("Textured")]
        Textured,

        [Description("Textured Solid Cells")]
        TexturedSolidCells
    }
}
