namespace PRIDETIX.SqlRace.Enumerators;

/// <summary>
/// Unknown is the zero default, so an unset value reads as Unknown.
/// </summary>
public enum ConnectionStatus
{
    Unknown, // Status unknown, eg Native MAT-file
    Connected,
    ConnectedReadOnly,
    Disconnected
}
