namespace ZenteRix.Api.Presentation.Displays
{
    /// <summary>
    /// The display property editing shared by the display properties view models.
    /// </summary>
    public interface IDisplayPropertyService
    {
        /// <summary>
        /// Makes the property's value on the properties' display the value of every display of its type.
        /// </summary>
        void MakeGlobalValue(IDisplayPropertiesViewModel displayPropertiesViewModel, string propertyName);
    }
}
