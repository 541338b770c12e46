using System.Collections.Generic;

namespace ZenteRix.Platform.Presentation.Wpf.Interfaces.AtlasPropertyGrid
{
    /// <summary>
    /// Orders the property grid's categories by name.
    /// </summary>
    public interface ISortComparer : IComparer<string>
    {
    }
}
