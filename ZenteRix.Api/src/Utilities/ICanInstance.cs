namespace ZenteRix.Api.Utilities
{
    /// <summary>
    /// A CAN message of a session: its identifier and its data bytes.
    /// </summary>
    public interface ICanInstance
    {
        uint CanId { get; }

        byte[] Message { get; }
    }
}
