// Stand-in for ActiproSoftware.Windows.Controls.Grids.PropertyData.IPropertyModel (Actipro WPF property grid): a property shown in the grid, with its value and its value as text.
namespace ActiproSoftware.Windows.Controls.Grids.PropertyData
{
    public interface IPropertyModel
    {
        object Value { get; set; }

        string ValueAsString { get; set; }
    }
}
