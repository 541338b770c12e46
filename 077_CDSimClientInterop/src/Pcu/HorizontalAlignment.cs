namespace CDSimClient.Interop.Pcu;

/// <summary>Defines horizontal alignment of the PCU DASH.</summary>
public enum HorizontalAlignment
{
    /// <summary>
    /// The first member, so it is the value of default(HorizontalAlignment).
    /// </summary>
    Left,   // Default
    Centre, // UK English for center
    Right
}
