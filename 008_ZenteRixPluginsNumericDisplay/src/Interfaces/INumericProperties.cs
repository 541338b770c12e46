/*
 * Single-member contract for showing the selected parameter's properties.
 */
namespace ZenteRix.Plugins.NumericDisplay.Interfaces
{
    internal interface INumericProperties
    {
        void ShowSelectedParameterProperties();
    }
}
