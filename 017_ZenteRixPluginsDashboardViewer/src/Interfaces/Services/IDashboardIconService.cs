/*
 * Contract that turns an integer icon index into a WPF bitmap image.
 */
using System.Windows.Media.Imaging;

namespace ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Services
{
    internal interface IDashboardIconService
    {
        BitmapImage GetIconForIndex(int index);
    }
}
