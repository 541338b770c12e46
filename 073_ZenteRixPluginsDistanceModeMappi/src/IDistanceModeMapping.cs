/*
 * Adds a readable and settable distance parameter name to the x-axis mapping contract.
 */
using System;
using ZenteRix.Api.AxisMapping;

namespace ZenteRix.Plugins.DistanceModeMapping;

public interface IDistanceModeMapping : IXAxisMapping, IDisposable
{
    string? DistanceParameterName { get; set; }
}
