using System.Windows.Controls;

namespace ZenteRix.Plugins.Scatterplot
{
    public class DisplayPresenter : UserControl
    {
        public DisplayPresenter()
        {
        }
    }
}
