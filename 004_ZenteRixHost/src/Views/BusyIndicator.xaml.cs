/*
 * Indicator control whose XAML content BusyIndicatorHelper shows at 120 by 120.
 */
using System.Windows.Controls;

namespace ZenteRix.Host.Views
{
    internal partial class BusyIndicator : UserControl
    {
        #region Constructor

        public BusyIndicator()
        {
            InitializeComponent();
        }

        #endregion
    }
}
