namespace ZenteRix.Api.Model
{
    /// <summary>
    /// The names under which a parameter's model keeps its property values.
    /// </summary>
    public static class ParameterModelProperties
    {
        public const string DisplayMaximum = nameof(DisplayMaximum);

        public const string DisplayMinimum = nameof(DisplayMinimum);

        /// <summary>
        /// The index of the display set (with a z-axis) the parameter is placed in.
        /// </summary>
        public const string DisplaySetIndexWithZaxis = nameof(DisplaySetIndexWithZaxis);
    }
}
