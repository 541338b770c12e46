/*
 * Adds a typed payload to the packet metadata; because T is covariant, a container of a derived
 * payload type can be read as a container of its base type.
 */
namespace MELRONIX.DataPlatforms.DataRecorder.Core.Abstractions
{
    public interface IPacketContainer<out T> : IPacketContainer
    {
        T Packet { get; }
    }
}
