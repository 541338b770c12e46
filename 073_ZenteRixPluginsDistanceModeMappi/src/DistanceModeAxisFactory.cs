/*
 * Returns a new DistanceAxis on every call.
 */
using System.Diagnostics.CodeAnalysis;
using ZenteRix.Api.AxisMapping;

namespace ZenteRix.Plugins.DistanceModeMapping;

[ExcludeFromCodeCoverage]
internal sealed class DistanceModeAxisFactory : IDistanceModeAxisFactory
{
    public IAxis CreateAxis()
    {
        return new DistanceAxis();
    }
}
