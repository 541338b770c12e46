/*
 * Wraps an IParameterGroup for display. IsExpanded and IsSelected read and write through to the
 * model, while IsVisible lives only in the view model and starts as true. Child group view models
 * are held in an observable collection.
 */
using System.Collections.ObjectModel;

using ZenteRix.Api.Data.Parameters;
using ZenteRix.Plugins.ParameterBrowser.Interfaces;

namespace ZenteRix.Plugins.ParameterBrowser.ViewModels
{
    internal sealed class ParameterGroupViewModel : ParameterBrowserViewModelBase, IParameterGroupViewModel
    {
        public ParameterGroupViewModel(IParameterGroup parameterGroup) => ParameterGroup = parameterGroup;

        public string Description => ParameterGroup.Description;

        public string Identifier => ParameterGroup.Identifier;

        public bool IsExpanded
        {
            get => ParameterGroup.IsExpanded;
            // This setter skips SetProperty, so it writes to the model and raises PropertyChanged
            // on every assignment, even when the value is unchanged.
            set
            {
                ParameterGroup.IsExpanded = value;

                OnPropertyChanged();
            }
        }

        public bool IsSelected
        {
            get => ParameterGroup.IsSelected;
            set
            {
                ParameterGroup.IsSelected = value;

                OnPropertyChanged();
            }
        }

        public bool IsVisible
        {
            get => isVisible;
            set => SetProperty(ref isVisible, value);
        }

        public IParameterGroup ParameterGroup { get; }

        private bool isVisible = true;

        public ObservableCollection<IParameterGroupViewModel> ParameterGroupViewModels { get; } = new ObservableCollection<IParameterGroupViewModel>();

        /// <summary>
        /// The view model holds no resources of its own to release.
        /// </summary>
        protected override void OnDisposeManagedResources() { } // Nothing to do here.
    }
}
