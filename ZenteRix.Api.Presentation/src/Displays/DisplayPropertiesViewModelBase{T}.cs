using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Api.Presentation.Workbooks;

namespace ZenteRix.Api.Presentation.Displays
{
    /// <summary>
    /// A display properties view model whose edited display is of <typeparamref name="TViewModel"/>.
    /// </summary>
    public abstract class DisplayPropertiesViewModelBase<TViewModel> : DisplayPropertiesViewModelBase
        where TViewModel : class, IDisplayViewModel
    {
        protected DisplayPropertiesViewModelBase(IDisplayPropertyService displayPropertyService, IWorkbookService workbookService,
            ISignalBus signalBus)
            : base(displayPropertyService, workbookService, signalBus)
        {
        }

        protected TViewModel ViewModel => DisplayViewModel as TViewModel;
    }
}
