using System.Windows.Controls;

namespace ZenteRix.Host.Views;

/// <summary>
/// Interaction logic for RecorderItemView.xaml
/// </summary>
internal partial class RecorderItemView : UserControl
{
    /// <summary>
    /// Has no behaviour of its own beyond loading its XAML.
    /// </summary>
    public RecorderItemView()
    {
        InitializeComponent();
    }
}
