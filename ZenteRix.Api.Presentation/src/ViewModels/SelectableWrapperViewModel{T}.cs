namespace ZenteRix.Api.Presentation.ViewModels
{
    /// <summary>
    /// A wrapper view model that can be selected.
    /// </summary>
    public abstract class SelectableWrapperViewModel<T> : DisposableWrapperViewModel<T>, ISelectable
    {
        private bool isSelected;

        protected SelectableWrapperViewModel(T model)
            : base(model)
        {
        }

        /// <summary>
        /// A wrapper that starts selected or not.
        /// </summary>
        protected SelectableWrapperViewModel(T model, bool isSelected)
            : base(model)
        {
            this.isSelected = isSelected;
        }

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }
    }
}
