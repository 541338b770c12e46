/*
 * A selectable point with integer X and Y that can also be compared for equality with other
 * selectable points.
 */
using System;

using ZenteRix.Api.Presentation;

namespace ZenteRix.Plugins.WaveformDisplay.Interfaces
{
    internal interface ISelectablePoint : ISelectable, IEquatable<ISelectablePoint>
    {
        // properties
        int X { get; }
        int Y { get; }
    }
}
