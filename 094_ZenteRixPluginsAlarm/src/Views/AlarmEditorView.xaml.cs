/*
 * Code-behind for the alarm editor user control; it only loads its XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace ZenteRix.Plugins.Alarm.Views
{
    [ExcludeFromCodeCoverage]
    public partial class AlarmEditorView : UserControl
    {
        public AlarmEditorView()
        {
            InitializeComponent();
        }
    }
}
