// Stand-in for SciChart.Drawing.Common.IBrush2D (SciChart WPF charts): a brush a render context fills with.
using System;

namespace SciChart.Drawing.Common
{
    public interface IBrush2D : IDisposable
    {
    }
}
