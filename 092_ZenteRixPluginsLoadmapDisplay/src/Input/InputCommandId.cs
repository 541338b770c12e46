using System;

namespace ZenteRix.Plugins.LoadmapDisplay.Input
{
  /// <summary>
  /// These identifiers must stay fixed, since commands are matched by Guid and changing one breaks
  /// anything bound to the old value.
  /// </summary>
  static class InputCommandId
  {
    /// <summary>
    /// A command to delete a parameter.
    /// </summary>
    public static readonly Guid DeleteParameter = new Guid("{5A1FEECA-CD65-4806-9C98-81EA3F60136C}");

    /// <summary>
    /// A command to show display settings.
    /// </summary>
    public static readonly Guid ShowDisplayProperties = new Guid("{4FF39878-8A56-4C99-97D5-5427B6D6035E}");

    /// <summary>
    /// A command to show parameter settings.
    /// </summary>
    public static readonly Guid ShowParameterProperties = new Guid("{4B454297-94F6-4F04-8CC7-B02C83F8159B}");
  }
}
