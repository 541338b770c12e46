using ZenteRix.Plugins.Dashboard.Viewer.Adapters;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Adapters;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Factories;

namespace ZenteRix.Plugins.Dashboard.Viewer.Factories
{
    /// <summary>
    /// Opens a text file for writing.
    /// </summary>
    internal sealed class TextWriterFactory : ITextWriterFactory
    {

        /// <summary>
        /// Every call creates a new adapter for the path, which is passed on unchecked.
        /// </summary>
        public ITextWriter Create(string path)
        {
            return new TextWriterAdapter(path);
        }
    }
}
