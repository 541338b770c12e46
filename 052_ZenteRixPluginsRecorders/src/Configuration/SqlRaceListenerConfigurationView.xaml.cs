/*
 * WPF control for the SQL Race listener settings, reached through the view interface.
 */
using System.Windows;
using System.Windows.Controls;
using ZenteRix.Api.Presentation.Views;
using ZenteRix.Plugins.Recorders.Interfaces;

namespace ZenteRix.Plugins.Recorders.Configuration
{
    internal partial class SqlRaceListenerConfigurationView : UserControl, ISqlRaceListenerConfigurationView
    {
        public SqlRaceListenerConfigurationView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Routes IView.DataContext to the control's own DataContext, so bindings use whatever is
        /// set through the interface.
        /// </summary>
        object IView.DataContext
        {
            get { return base.DataContext; }
            set { base.DataContext = value; }
        }
    }
}
