/*
 * WPF user control whose static constructor makes its own type the default style key, so a theme
 * style for that type supplies its template.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZenteRix.Plugins.Scatterplot
{
    public class DisplayPresenter : UserControl
    {
        static DisplayPresenter()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DisplayPresenter), new FrameworkPropertyMetadata(typeof(DisplayPresenter)));
        }

        public DisplayPresenter()
        {
        }
    }
}
