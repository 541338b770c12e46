/*
 * Wire type codes for the three message kinds, stored as 16-bit values.
 */
namespace ZenteRix.Plugins.TCPListenerRecorder
{
    internal enum MessageType : short
    {
        Config = 150,
        Data = 151,
        Lap = 152
    }
}
