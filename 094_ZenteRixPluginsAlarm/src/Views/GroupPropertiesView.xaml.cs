/*
 * Code-behind for the group properties user control, which only loads its XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace ZenteRix.Plugins.Alarm.Views
{
    [ExcludeFromCodeCoverage]
    public partial class GroupPropertiesView : UserControl
    {
        public GroupPropertiesView()
        {
            this.InitializeComponent();
        }
    }
}
