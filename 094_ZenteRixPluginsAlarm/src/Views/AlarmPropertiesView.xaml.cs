using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace ZenteRix.Plugins.Alarm.Views
{
    [ExcludeFromCodeCoverage]
    public partial class AlarmPropertiesView : UserControl
    {
        /// <summary>
        /// Hosts the alarm properties grid declared in XAML.
        /// </summary>
        public AlarmPropertiesView()
        {
            this.InitializeComponent();
        }
    }
}
