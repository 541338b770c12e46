/*
 * Orientation choices the controller passes to the block bar control.
 */
namespace ZenteRix.Plugins.BlockBarDisplay
{
   internal static class Enumerations
   {
      public enum DisplayOrientations
      {
         Horizontal,
         Vertical
      }
   }
}
