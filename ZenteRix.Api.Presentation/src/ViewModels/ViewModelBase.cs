using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Model;

namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// A view model over a model object of the workbook.
    /// </summary>
    public abstract class ViewModelBase : DisposableBindableBase, IViewModel
    {
        private bool isBusy;

        public ModelBase Model { get; private set; }

        /// <summary>
        /// True while the view model runs work that the view shows as busy.
        /// </summary>
        public bool IsBusy
        {
            get => isBusy;
            set => SetProperty(ref isBusy, value);
        }

        public virtual void SetModel(ModelBase model)
        {
            Model = model;
            OnPropertyChanged(nameof(Model));
        }
    }
}
