namespace ZenteRix.ThirdParty.Plugins.BarDisplay
{
    internal class DefaultParameterPropertyValues
    {
        /// <summary>
        /// The value -1 is kept as it stands; nothing shown here reads it, so its meaning is set by
        /// the code that does.
        /// </summary>
        internal const int NumberOfAxisIntervals = -1;
    }
}
