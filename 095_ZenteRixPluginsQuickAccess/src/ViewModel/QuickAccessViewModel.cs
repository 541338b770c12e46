/*
 * Keeps the data connection controller and function service supplied by the container and returns
 * them through two getters, so the initialiser can take them from the window's data context. It
 * also tracks whether it has keyboard focus and raises a change notification only when that value
 * actually changes.
 */
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.QuickAccess.Interfaces;
using ZenteRix.Api.Data.Functions;

namespace ZenteRix.Plugins.QuickAccess.ViewModel
{
    internal sealed class QuickAccessViewModel : ViewModelBase, IQuickAccessViewModel
    {
        private readonly IDataConnectionController dataConnectionController;
        private readonly IFunctionService functionService;
        private bool hasKeyboardFocus;

        public QuickAccessViewModel(IDataConnectionController dataConnectionController, IFunctionService functionService)
        {
            this.dataConnectionController = dataConnectionController;
            this.functionService = functionService;
        }

        public bool HasKeyboardFocus
        {
            get => this.hasKeyboardFocus;
            set
            {
                // Returning early on an unchanged value means setting the same value twice raises
                // one notification, not two.
                if (this.hasKeyboardFocus == value)
                {
                    return;
                }

                this.hasKeyboardFocus = value;
                this.NotifyPropertyChanged(nameof(this.HasKeyboardFocus));
            }
        }

        public IDataConnectionController GetDataConnectionController()
        {
            return this.dataConnectionController;
        }

        public IFunctionService GetFunctionService()
        {
            return this.functionService;
        }
    }
}
