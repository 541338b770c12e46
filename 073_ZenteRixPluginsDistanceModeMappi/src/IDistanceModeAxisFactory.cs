/*
 * Contract for creating the x axis that the distance mapping exposes.
 */
using ZenteRix.Api.AxisMapping;

namespace ZenteRix.Plugins.DistanceModeMapping;

public interface IDistanceModeAxisFactory
{
    IAxis CreateAxis();
}
