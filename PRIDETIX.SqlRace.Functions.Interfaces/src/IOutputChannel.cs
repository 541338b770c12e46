namespace PRIDETIX.SqlRace.Functions.Interfaces;

/// <summary>
/// A channel that carries a function output.
/// </summary>
public interface IOutputChannel
{
    uint ChannelId { get; }
}
