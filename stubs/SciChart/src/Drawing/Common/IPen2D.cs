// Stand-in for SciChart.Drawing.Common.IPen2D (SciChart WPF charts): a pen a render context draws outlines with.
using System;

namespace SciChart.Drawing.Common
{
    public interface IPen2D : IDisposable
    {
    }
}
