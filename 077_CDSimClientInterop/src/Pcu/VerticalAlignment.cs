namespace CDSimClient.Interop.Pcu;

/// <summary>Defines vertical alignment of the PCU DASH.</summary>
public enum VerticalAlignment
{
    /// <summary>
    /// The first member, so it is the value of default(VerticalAlignment).
    /// </summary>
    Top,    // Default
    Centre, // UK English for center
    Bottom
}
