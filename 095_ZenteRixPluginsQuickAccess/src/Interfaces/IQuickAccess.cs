 /*
  * Exposes one call, ShowQuickAccess, to open quick access.
  */
 namespace ZenteRix.Plugins.QuickAccess.Interfaces
{
    public interface IQuickAccess
    {
        void ShowQuickAccess();
    }
}
