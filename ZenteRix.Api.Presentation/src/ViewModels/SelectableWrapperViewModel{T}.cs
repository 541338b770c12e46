namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// A wrapper view model that can be selected.
    /// </summary>
    public abstract class SelectableWrapperViewModel<T> : DisposableWrapperViewModel<T>
    {
        private bool isSelected;

        protected SelectableWrapperViewModel(T model)
            : base(model)
        {
        }

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }
    }
}
