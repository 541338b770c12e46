namespace CDSimClient.Interop.Pcu;

/// <summary>
/// One kind of PCU dash that can be simulated. Public settable properties form the stored format
/// read by <see cref="PcuDashInfoSerializer"/>.
/// </summary>
public sealed class PcuDashInfo
{
    /// <summary>Name shown for the dash; unique among the loaded dashes.</summary>
    public string DisplayName { get; set; }

    /// <summary>Position of the dash in lists, lowest first.</summary>
    public int Order { get; set; }

    /// <summary>Extension of the dash's raw setup files, with its leading dot.</summary>
    public string RawFileExtension { get; set; }

    /// <summary>Path of the simulator host that runs the firmware.</summary>
    public string SimulatorHostPath { get; set; }

    /// <summary>Path of the PCU firmware the simulator runs.</summary>
    public string PCUSimulatorFirmwarePath { get; set; }

    /// <summary>Whether shift lights are drawn above the simulated screen.</summary>
    public bool DrawShiftLights { get; set; }
}
