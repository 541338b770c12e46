// Stand-in for Windows Media Player's COM interop (WMPLib, a type library, not served): the transport controls 001 calls.
namespace WMPLib
{
    /// <summary>
    /// The player's transport: its position in the media (seconds), pause and stop.
    /// </summary>
    public interface IWMPControls
    {
        double currentPosition { get; set; }

        void pause();

        void stop();
    }
}
