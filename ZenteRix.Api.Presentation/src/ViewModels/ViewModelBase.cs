using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Model;

namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// A view model over a model object of the workbook.
    /// </summary>
    public abstract class ViewModelBase : DisposableBindableBase, IViewModel
    {
        public ModelBase Model { get; private set; }

        public virtual void SetModel(ModelBase model)
        {
            Model = model;
            OnPropertyChanged(nameof(Model));
        }
    }
}
