using ZenteRix.Api.Core.Presentation;

namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// A bindable view model over one object (its <see cref="Model"/>) that is disposed once.
    /// </summary>
    public abstract class DisposableWrapperViewModel<T> : DisposableBindableBase
    {
        protected DisposableWrapperViewModel(T model)
        {
            Model = model;
        }

        public T Model { get; protected set; }
    }
}
