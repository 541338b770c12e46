// Stand-in for Windows Media Player's COM interop (WMPLib, a type library, not served): the play states 001 reads.
namespace WMPLib
{
    /// <summary>
    /// The player's play states, numbered as the player reports them in PlayStateChange.
    /// </summary>
    public enum WMPPlayState
    {
        wmppsUndefined = 0,
        wmppsStopped = 1,
        wmppsPaused = 2,
        wmppsPlaying = 3,
        wmppsScanForward = 4,
        wmppsTransitioning = 9
    }
}
