namespace ZenteRix.Api.AxisMapping
{
    /// <summary>
    /// The settings view of an x-axis mapping.
    /// </summary>
    public interface IXAxisMappingConfigurationView
    {
        /// <summary>
        /// Tells the view whether its mapping is the selected one.
        /// </summary>
        void ChangeSelectionState(bool isSelected);
    }
}
