using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Concurrency;
using ZenteRix.Api.Presentation;

namespace ZenteRix.Platform.Presentation.Wpf
{
    /// <summary>
    /// View models of a collection of models, one a model in the models' order, kept in step with the models (on the UI
    /// dispatcher) as they are added, removed or reset.
    /// </summary>
    public class NotifyingViewModelsCollection<TModel, TViewModel> : ObservableCollection<TViewModel>
    {
        private readonly NotifyingCollection<TModel> models;
        private readonly Func<TModel, TViewModel> createViewModel;
        private readonly Dictionary<TModel, TViewModel> viewModels = new Dictionary<TModel, TViewModel>();

        public NotifyingViewModelsCollection(NotifyingCollection<TModel> models, IDispatcherSchedulerProvider dispatcherSchedulerProvider,
            Func<TModel, TViewModel> createViewModel)
        {
            this.models = models;
            this.createViewModel = createViewModel;
            Rebuild();
            models.CollectionChanged += (_, _) => dispatcherSchedulerProvider.Dispatcher.Schedule(Rebuild);
        }

        /// <summary>
        /// One view model a model, in the models' order; a model's view model is made once and kept while the model is.
        /// </summary>
        private void Rebuild()
        {
            var current = models.ToList();
            foreach (var removed in viewModels.Keys.Except(current).ToList())
            {
                viewModels.Remove(removed);
            }

            Clear();
            foreach (var model in current)
            {
                if (!viewModels.TryGetValue(model, out var viewModel))
                {
                    viewModel = createViewModel(model);
                    viewModels[model] = viewModel;
                }

                Add(viewModel);
            }
        }
    }
}
