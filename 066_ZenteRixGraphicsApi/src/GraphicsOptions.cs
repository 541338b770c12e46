namespace ZenteRix.Graphics.Api;

public struct GraphicsOptions
{
    /// <summary>
    /// Defaults to the Gdi subsystem, an adapter index of -1 and antialiasing off.
    /// </summary>
    public GraphicsOptions(SwapChainSubSystem swapChain, bool drawDiagnostics = false) : this(swapChain,
        GraphicsSubSystem.Gdi, -1, false, drawDiagnostics)
    {
    }

    public GraphicsOptions(SwapChainSubSystem swapChain, GraphicsSubSystem subSystem, bool antialiasing = false,
        bool drawDiagnostics = false) : this(swapChain, subSystem, -1, antialiasing, drawDiagnostics)
    {
    }

    /// <summary>
    /// Selects an adapter but keeps Gdi as the subsystem. Pass a subsystem through the full
    /// constructor to change it.
    /// </summary>
    public GraphicsOptions(SwapChainSubSystem swapChain, int adapterIndex, bool antialiasing = false,
        bool drawDiagnostics = false) : this(swapChain, GraphicsSubSystem.Gdi, adapterIndex, antialiasing,
        drawDiagnostics)
    {
    }

    /// <summary>
    /// Constructs a GraphicsOptions with every setting given explicitly.
    /// </summary>
    public GraphicsOptions(SwapChainSubSystem swapChain, GraphicsSubSystem subSystem, int adapterIndex,
        bool antialiasing, bool drawDiagnostics)
    {
        this.SwapChain = swapChain;
        this.SubSystem = subSystem;
        this.AdapterIndex = adapterIndex;
        this.Antialiasing = antialiasing;
        this.DrawDiagnostics = drawDiagnostics;
    }

    #region Properties

    /// <summary>
    /// -1 is the value the shorter constructors pass when no adapter is chosen.
    /// </summary>
    public int AdapterIndex { get; }

    /// <summary>
    /// When Direct3D buffer is used, controls whether or not antialiasing should be enabled.
    /// </summary>
    public bool Antialiasing { get; }

    /// <summary>
    /// Enables/disables graphics diagnostics, false by default for production.
    /// </summary>
    public bool DrawDiagnostics { get; }

    /// <summary>
    /// Selects the Graphics subsystem to render graphics with.
    /// </summary>
    public GraphicsSubSystem SubSystem { get; }

    /// <summary>
    /// Selects how to present/refresh the graphics on screen/
    /// </summary>
    public SwapChainSubSystem SwapChain { get; }

    #endregion
}
