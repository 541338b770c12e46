/*
 * Abstract child-containing view model that only forwards its constructor's level to the base
 * class.
 */
using SELNEVO.Core;

namespace ZenteRix.Plugins.SessionBrowser.ViewModels
{
    public abstract class SessionGroupContainerViewModel : ChildContainingViewModelBase
    {
        protected SessionGroupContainerViewModel(int level) : base(level)
        {
        }
    }
}
