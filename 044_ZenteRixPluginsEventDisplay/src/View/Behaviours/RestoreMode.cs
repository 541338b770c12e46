/*
 * Names two restore modes, partial and full, for the view behaviours.
 */
namespace ZenteRix.Plugins.EventDisplay.View.Behaviours
{
    public enum RestoreMode
    {
        Partial,   

        Full
    }
}
