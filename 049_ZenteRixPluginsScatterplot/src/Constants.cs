namespace ZenteRix.Plugins.Scatterplot
{
    /// <summary>
    /// Keys of the values the scatterplot stores on a parameter controller's model (the same keys that
    /// ScatterplotParameterControllerExtensions and ScatterplotDisplaySet read and write), and the
    /// justification text of the scatterplot's code-analysis suppressions.
    /// </summary>
    internal static class Constants
    {
        public const string FixThisAtSomeTimeJustificationMessage = "Fix this at some time";

        public static class ScatterplotParameterController
        {
            /// <summary>
            /// The parameter's slot in its display set.
            /// </summary>
            public const string ScatterplotDisplaySetParameterIndex = "ScatterplotDisplaySetParameterIndex";

            /// <summary>
            /// The number of sessions the parameter's set had when its position was stored.
            /// </summary>
            public const string SessionsCount = "SessionsCount";

            /// <summary>
            /// The position of the parameter's display set in the display.
            /// </summary>
            public const string ScatterplotDisplaySetPosition = "ScatterplotDisplaySetPosition";
        }
    }
}
