/*
 * Code-behind for the countdown timer display's XAML: the constructor loads the markup through
 * InitializeComponent, and Title is a plain auto-property without change notification.
 */
using System.Windows.Controls;
using ZenteRix.Plugins.CountdownTimerDisplay.Interfaces;

namespace ZenteRix.Plugins.CountdownTimerDisplay.View
{
    /// <summary>
    /// Interaction logic for CountdownTimerDisplayView.xaml
    /// </summary>
    public partial class CountdownTimerDisplayView : UserControl, ICountdownTimerDisplayView
    {
        #region Constructors

        public CountdownTimerDisplayView()
        {
            InitializeComponent();
        }
        #endregion

        #region Title

        public string Title { get; set; }
        #endregion
    }
}
