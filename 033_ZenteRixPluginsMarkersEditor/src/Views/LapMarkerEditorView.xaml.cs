/*
 * Code-behind for the lap-marker editor control. It only loads its XAML layout.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace ZenteRix.Plugins.MarkersEditor.Views
{
    [ExcludeFromCodeCoverage]
    public partial class LapMarkerEditorView : UserControl
    {
        public LapMarkerEditorView()
        {
            InitializeComponent();
        }
    }
}
