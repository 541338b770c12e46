namespace ZenteRix.Host.Interfaces.Presentation;

/// <summary>
/// A container object that is capable of displaying a device log and,
/// depending on the underlying implementation, one or more device logs
/// that are being recorded.
/// </summary>
public interface IDisplayContainer
{
    /// <summary>
    /// A unique key ID that is provided when populating the container.
    /// </summary>
    string Key { get; set; }

    /// <summary>
    /// The id used when the container is saved and restored.
    /// </summary>
    string SerializationId { get; set; }

    /// <summary>
    /// Prepares and displays the log.
    /// </summary>
    void LoadContent();
}
