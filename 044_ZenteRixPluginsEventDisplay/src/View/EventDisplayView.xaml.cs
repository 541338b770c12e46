/*
 * Code-behind for the event display user control, declared as IEventDisplayView. The constructor
 * loads its XAML through InitializeComponent, and Title is a plain auto-property with no change
 * notification.
 */
namespace ZenteRix.Plugins.EventDisplay.View
{
    using System.Windows.Controls;

    using ZenteRix.Plugins.EventDisplay.Interfaces;

    /// <summary>
    /// Interaction logic for EventDisplayView.xaml
    /// </summary>
    internal partial class EventDisplayView : UserControl, IEventDisplayView
    {
        public EventDisplayView()
        {
            InitializeComponent();
        }

        #region Public Properties

        public string Title { get; set; }

        #endregion
    }
}
