/*
 * A single shared factory, reached through Instance, that builds the concrete PcuSimulator and
 * PcuAdditionalGraphics objects.
 */
using CDSimClient.Interop.Interfaces;

using System.Diagnostics.CodeAnalysis;

namespace CDSimClient.Interop.Pcu;

[ExcludeFromCodeCoverage]   // This is interop through and through and will be tested with a simulator
public sealed class PcuSimulatorFactory : IPcuSimulatorFactory
{
    /// <summary>
    /// The private constructor leaves Instance as the only instance.
    /// </summary>
    private PcuSimulatorFactory()
    {
    }

    public static IPcuSimulatorFactory Instance { get; } = new PcuSimulatorFactory();

    #region IPcuSimulatorFactory
    /// <summary>
    /// These methods are explicit interface implementations, so they can be called only through an
    /// IPcuSimulatorFactory reference such as Instance.
    /// </summary>
    IPcuAdditionalGraphics IPcuSimulatorFactory.CreateAdditionalGraphics()
    {
        return new PcuAdditionalGraphics();
    }

    IPcuSimulator IPcuSimulatorFactory.CreateSimulator(string setupPath, PcuDashInfo pcuDash)
    {
        // When constructed, PcuSimulator itself asks Instance for its overlay graphics.
        return new PcuSimulator(setupPath, pcuDash);
    }
    #endregion IPcuSimulatorFactory
}
