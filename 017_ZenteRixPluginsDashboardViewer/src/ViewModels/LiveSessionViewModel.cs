/*
 * Holds a live session's key and its own copy of parameter data view models, with lookup by
 * position, name or Guid key; each lookup returns null when nothing matches. Setting IsStale
 * raises a change notification and then copies the flag onto every parameter view model, keeping
 * them in step with the session.
 */
using System;
using System.Collections.Generic;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.ViewModels;

namespace ZenteRix.Plugins.Dashboard.Viewer.ViewModels
{
    internal sealed class LiveSessionViewModel : ViewModelBase, ILiveSessionViewModel
    {
        public LiveSessionViewModel(string key, IEnumerable<IParameterDataViewModel> parameterDataViewModels)
        {
            this.Key = key;
            // Copying into a new list keeps later changes to the caller's collection out of this
            // session; a null argument makes the List constructor throw.
            this.ParameterDataViewModels = new List<IParameterDataViewModel>(parameterDataViewModels);
        }

        /// <summary>
        /// An out-of-range index yields null instead of throwing: with three entries, index 3 or -1
        /// returns null.
        /// </summary>
        public IParameterDataViewModel this[int index] => ((index >= 0) && (index < ParameterDataViewModels.Count)) ? ParameterDataViewModels[index] : null;

        public IParameterDataViewModel this[string parameterName]
        {
            get
            {
                var length = ParameterDataViewModels.Count;
                for (var i = 0; i < length; i++)
                {
                    var parameterDataViewModel = ParameterDataViewModels[i];
                    // A linear scan returns the first match, so duplicate names resolve to the
                    // earliest entry.
                    if (parameterDataViewModel.Name == parameterName)
                    {
                        return parameterDataViewModel;
                    }
                }

                return null;
            }
        }

        public IParameterDataViewModel this[Guid key]
        {
            get
            {
                var length = ParameterDataViewModels.Count;
                for (var i = 0; i < length; i++)
                {
                    var parameterDataViewModel = ParameterDataViewModels[i];
                    // As with names, the first entry with a matching key wins.
                    if (parameterDataViewModel.Key == key)
                    {
                        return parameterDataViewModel;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Unlike IsStale, this setter raises no change notification.
        /// </summary>
        public bool IsSelected { get; set; }

        private bool isStale;
        public bool IsStale
        {
            get { return this.isStale; }
            set
            {
                // Every assignment notifies and propagates, even when the value is unchanged.
                this.isStale = value;
                NotifyPropertyChanged(nameof(IsStale));
                this.OnIsStaleChanged();
            }
        }

        public string Key { get; set; }

        public IReadOnlyList<IParameterDataViewModel> ParameterDataViewModels { get; private set; }

        private void OnIsStaleChanged()
        {
            foreach (var session in ParameterDataViewModels)
            {
                session.IsStale = this.IsStale;
            }
        }
    }
}
