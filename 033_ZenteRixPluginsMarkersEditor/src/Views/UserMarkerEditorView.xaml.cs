/*
 * Code-behind for the user-marker editor control. It only loads its XAML layout.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace ZenteRix.Plugins.MarkersEditor.Views
{
    [ExcludeFromCodeCoverage]
    public partial class UserMarkerEditorView : UserControl
    {
        public UserMarkerEditorView()
        {
            InitializeComponent();
        }
    }
}
