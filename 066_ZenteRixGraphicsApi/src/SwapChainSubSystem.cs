namespace ZenteRix.Graphics.Api
{
    /// <summary>
    /// Combinations of presentation target and render technology.
    /// </summary>
    public enum SwapChainSubSystem
    {
        ImageSourceBitmap,
        ImageSourceDirect2D,
        WindowsFormsBitmap,
        ImageSourceDirect3D,
        Win32HwndDirect3D,
        WindowsFormsDirect3D,
        WpfDrawingContext,

        /// <summary>
        /// Presented by WPF: drawn through the WPF drawing context.
        /// </summary>
        Wpf
    }
}
