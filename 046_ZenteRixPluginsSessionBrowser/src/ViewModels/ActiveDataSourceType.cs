/*
 * Selects which kind of data source is active, File at 0 or Indexed at 1.
 */
namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    internal enum ActiveDataSourceType
    {
        File = 0,
        Indexed = 1
    }
}
