// Stand-in for Actipro DataGrid.Contrib.Wpf's assembly attributes: its XAML namespace, mapped to the stand-in's data grid types.
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/datagrid", "ActiproSoftware.Windows.Controls.DataGrid")]
