/*
 * Describes one model input: name, unit, interpolation flag, sample rate, sample mode, filters,
 * status.
 */
namespace PRIDETIX.SqlRace.DataServices.Interfaces;

public interface IModelInputDescriptor
{
    string Name { get; }
    string Unit { get; }
    bool Interpolate { get; }
    string SampleRate { get; }
    string SampleMode { get; }
    string Filters { get; }
    int Status { get; }
}
