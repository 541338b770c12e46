/*
 * Creates simulators and their overlay graphics, so callers never construct the concrete types.
 */
using CDSimClient.Interop.Pcu;

namespace CDSimClient.Interop.Interfaces;

public interface IPcuSimulatorFactory
{
    IPcuAdditionalGraphics CreateAdditionalGraphics();

    IPcuSimulator CreateSimulator(string setupPath, PcuDashInfo pcuDash);
}
