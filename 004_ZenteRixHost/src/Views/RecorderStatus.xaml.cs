using System.Windows.Controls;

namespace ZenteRix.Host.Views;

/// <summary>
/// Interaction logic for RecorderStatus.xaml
/// </summary>
internal partial class RecorderStatus : UserControl
{
    /// <summary>
    /// Has no behaviour of its own beyond loading its XAML.
    /// </summary>
    public RecorderStatus()
    {
        InitializeComponent();
    }
}
