namespace ZenteRix.Api.Data.Parameters
{
    public enum ParameterYScaleMode
    {
        Automatic,
        Display,
        Distribution,

        /// <summary>
        /// The y scale is fixed on the display's left or right side.
        /// </summary>
        Left,
        Right,

        /// <summary>
        /// No y scale is drawn for the parameter.
        /// </summary>
        Invalid,

        /// <summary>
        /// The waveform display's name for the automatic side: the scale starts on the left and
        /// may move.
        /// </summary>
        Center = Automatic
    }
}
