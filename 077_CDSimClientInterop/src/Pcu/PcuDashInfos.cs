namespace CDSimClient.Interop.Pcu;

/// <summary>
/// The PCU dashes that can be simulated, as loaded by an <see cref="Interfaces.IPcuDashInfoSerializer"/>.
/// </summary>
public sealed class PcuDashInfos
{
    public List<PcuDashInfo> PcuDashInfosList { get; set; } = new();
}
