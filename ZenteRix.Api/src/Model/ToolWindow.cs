using System;
using ZenteRix.Api;

namespace ZenteRix.Api.Model
{
    /// <summary>
    /// A tool window of a workbook, opened by the plug-in that owns it.
    /// </summary>
    public sealed class ToolWindow : ModelBase
    {
        public Guid PluginIdentifier { get; set; }

        public string Identity { get; set; }

        public int Width { get; set; }

        public Position DockPosition { get; set; }
    }
}
