// Stand-in for Windows Media Player's COM interop (WMPLib, a type library, not served): the settings 001 sets.
namespace WMPLib
{
    /// <summary>
    /// Playback settings: whether a newly set URL starts playing, and the playback rate.
    /// </summary>
    public interface IWMPSettings
    {
        bool autoStart { get; set; }

        double rate { get; set; }
    }
}
