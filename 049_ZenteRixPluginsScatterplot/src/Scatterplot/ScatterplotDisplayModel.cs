/*
 * Keeps the scatterplots of one display, keyed by identifier, tracks which one is selected, and
 * holds a lock-guarded list of best-fit line parameter sets. Adding a scatterplot subscribes to
 * its display set's IsSelectedChanged, so a display set that reports selection becomes the
 * selected scatterplot. Removing a scatterplot unsubscribes and picks a new selection if needed. A
 * change to a non-null selection raises SelectedScatterplotChanged with the previous and current
 * values. Best-fit sets are read only as copies and changed only under
 * bestFitlLineParameterSetsLock, while the scatterplot dictionary relies on its own concurrency.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.Scatterplot.Interfaces;
using ZenteRix.Plugins.Scatterplot.Interfaces.Scatterplot;

namespace ZenteRix.Plugins.Scatterplot.Scatterplot
{
    internal sealed class ScatterplotDisplayModel : IScatterplotDisplayModel
    {
        /// <summary>
        /// Keyed by each scatterplot's Identifier; adding a second one with the same key is
        /// rejected and logged rather than overwriting the first.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, IScatterplotRenderDetails> scatterplots = new ConcurrentDictionary<Guid, IScatterplotRenderDetails>();
        /// <summary>
        /// Not readonly because SetLoadedWorkbookBestFitParameterSets swaps in the caller's list;
        /// every access to the list goes through bestFitlLineParameterSetsLock.
        /// </summary>
        private List<IBestFitLineParameterSet> bestFitLineParameterSets = new List<IBestFitLineParameterSet>();

        private IScatterplotRenderDetails selectedScatterplot;

        private readonly object bestFitlLineParameterSetsLock = new object();

        public ConcurrentDictionary<Guid, IColorBarViewModel> ColorBars { get; } =
            new ConcurrentDictionary<Guid, IColorBarViewModel>();

        public ScatterplotDisplayModel(ILogger logger)
        {
            Logger = logger;
        }

        public event EventHandler<SelectedScatterplotChangedEventArgs> SelectedScatterplotChanged;

        public IReadOnlyList<IBestFitLineParameterSet> BestFitLineParameterSets
        {
            get
            {
                lock (bestFitlLineParameterSetsLock)
                {
                    // Returns a snapshot, so callers can enumerate it without holding the lock
                    // while other threads add or remove sets.
                    return bestFitLineParameterSets.ToList();
                }
            }
        }

        public ILogger Logger { get; }

        public ICollection<IScatterplotRenderDetails> Scatterplots => scatterplots.Values;

        public IScatterplotRenderDetails SelectedScatterplot
        {
            get => selectedScatterplot;
            private set
            {
                // Uses reference comparison, so assigning the same instance again raises no event.
                if (ReferenceEquals(selectedScatterplot, value))
                {
                    return;
                }

                var previous = selectedScatterplot;
                selectedScatterplot = value;

                // Clearing the selection to null updates the field silently; only a non-null new
                // selection raises SelectedScatterplotChanged.
                if (selectedScatterplot != null)
                {
                    OnSelectedScatterplotChanged(previous, selectedScatterplot);
                }
            }
        }

        /// <summary>
        /// Guid.Empty when nothing is selected, so comparing it against a real scatterplot
        /// identifier never matches in that state.
        /// </summary>
        public Guid SelectedScatterplotIdentifier => selectedScatterplot?.Identifier ?? Guid.Empty;

        public void AddBestFitLineParameterSet(IBestFitLineParameterSet bestFitLineParameterSet)
        {
            lock (bestFitlLineParameterSetsLock)
            {
                bestFitLineParameterSets.Add(bestFitLineParameterSet);
            }
        }

        public void AddScatterplot(IScatterplotRenderDetails scatterplot)
        {
            if (!scatterplots.TryAdd(scatterplot.Identifier, scatterplot))
            {
                Logger.Error("Failed to add scatterplot for parameter set " + scatterplot.Identifier);

                return;
            }

            // The subscription happens only after a successful add, which pairs it with the
            // unsubscribe in RemoveScatterplot.
            scatterplot.DisplaySet.IsSelectedChanged += HandleScatterplotParameterDisplaySetSelectedChanged;

            // While nothing is selected, the next scatterplot added becomes the selection.
            if (SelectedScatterplot == null)
            {
                SelectedScatterplot = scatterplot;
            }
        }

        public IScatterplotDisplaySet GetDisplaySetFromParameter(IParameterController parameter)
        {
            // Matches parameter controllers by reference and returns null when no scatterplot's
            // display set holds this parameter.
            return Scatterplots.FirstOrDefault(
                    x => x.DisplaySet.ParameterControllers.Any(y => ReferenceEquals(y, parameter)))
                ?.DisplaySet;
        }

        public void RemoveDisplaySetBestFitLines(Guid instanceIdentifier)
        {
            lock (bestFitlLineParameterSetsLock)
            {
                // Walks backwards by index; each use of the BestFitLineParameterSets getter takes
                // a fresh copy under the same lock, which the owning thread can re-enter, while
                // removals act on the stored list.
                for (var i = BestFitLineParameterSets.Count - 1; i >= 0; i--)
                {
                    var bestFitLineParameterSet = BestFitLineParameterSets[i];
                    if (bestFitLineParameterSet.DisplaySetIdentifier == instanceIdentifier)
                    {
                        bestFitLineParameterSets.Remove(bestFitLineParameterSet);
                    }
                }
            }
        }

        public IScatterplotRenderDetails RemoveScatterplot(Guid identifier)
        {
            if (!scatterplots.TryRemove(identifier, out var scatterplot))
            {
                Logger.Warning("Failed to remove parameter set instance: {0}", identifier);

                return null;
            }

            scatterplot.DisplaySet.IsSelectedChanged -= HandleScatterplotParameterDisplaySetSelectedChanged;

            // Reselects when the removed scatterplot was the selection, or when the current
            // selection is null or has no parameters. The replacement is the first remaining
            // scatterplot with at least one parameter, taken in the dictionary's unspecified
            // enumeration order, or null if there is none.
            if (SelectedScatterplotIdentifier == identifier || IsEmptyScatterplot(SelectedScatterplot))
            {
                SelectedScatterplot = scatterplots.Values.FirstOrDefault(s => s.DisplaySet.ParameterCount > 0);
            }

            return scatterplot;
        }

        public void SetLoadedWorkbookBestFitParameterSets(List<IBestFitLineParameterSet> parameterSets)
        {
            lock (bestFitlLineParameterSetsLock)
            {
                // Stores the passed list itself, so changes the caller later makes to that list
                // are seen here, and changes made here are seen by the caller.
                bestFitLineParameterSets = parameterSets;
            }
        }

        public bool TryGetScatterplot(Guid identifier, out IScatterplotRenderDetails scatterplot)
        {
            var result = scatterplots.TryGetValue(identifier, out scatterplot);

            return result;
        }

        public void UpdateBestFitLineDisplaySetIndexes(IEnumerable<IScatterplotDisplaySet> displaySets)
        {
            lock (bestFitlLineParameterSetsLock)
            {
                foreach (var displaySet in displaySets)
                {
                    // Every best-fit set whose DisplaySetIdentifier matches takes the display
                    // set's current DisplayIndex; sets with no matching display set keep their old
                    // index.
                    foreach (var bestFitLineParameterSet in bestFitLineParameterSets)
                    {
                        if (displaySet.InstanceIdentifier == bestFitLineParameterSet.DisplaySetIdentifier)
                        {
                            bestFitLineParameterSet.DisplaySetIndex = displaySet.DisplayIndex;
                        }
                    }
                }
            }
        }

        public void UpdateBestFitLineParameterSetCollection(
            IEnumerable<IBestFitLineParameterSet> updatedBestFitLineParameterSets)
        {
            lock (bestFitlLineParameterSetsLock)
            {
                // Clearing and refilling happen under one lock, so readers never see a
                // half-replaced collection.
                bestFitLineParameterSets.Clear();
                foreach (var updatedBestFitLine in updatedBestFitLineParameterSets)
                {
                    bestFitLineParameterSets.Add(updatedBestFitLine);
                }
            }
        }

        public void UpdateBestFitLineParameterSetDisplaySetIdentifier(Guid bestFitLineParameterSetIdentifier,
            Guid displaySetIdentifier)
        {
            lock (bestFitlLineParameterSetsLock)
            {
                foreach (var bestFitLineParameterSet in bestFitLineParameterSets)
                {
                    if (bestFitLineParameterSet.InstanceIdentifier == bestFitLineParameterSetIdentifier)
                    {
                        bestFitLineParameterSet.DisplaySetIdentifier = displaySetIdentifier;
                        // Stops at the first matching InstanceIdentifier, so any later set with
                        // the same identifier is left unchanged.
                        return;
                    }
                }
            }
        }

        private bool IsEmptyScatterplot(IScatterplotRenderDetails scatterplotRenderDetails)
        {
            // A missing scatterplot counts as empty, so RemoveScatterplot also reselects when
            // nothing is selected.
            if (scatterplotRenderDetails == null)
            {
                return true;
            }

            return scatterplotRenderDetails.DisplaySet.ParameterCount == 0;
        }

        private void HandleScatterplotParameterDisplaySetSelectedChanged(object sender, EventArgs eventArgs)
        {
            if (!(sender is IScatterplotDisplaySet parameterDisplaySetController))
            {
                return;
            }

            var selectedRenderDetails = Scatterplots
                .FirstOrDefault(x => x.DisplaySet.InstanceIdentifier == parameterDisplaySetController.InstanceIdentifier);
            // Only a display set that reports itself selected changes the choice; a deselection
            // leaves the current SelectedScatterplot in place.
            if (selectedRenderDetails != null && selectedRenderDetails.IsSelected)
            {
                SelectedScatterplot = selectedRenderDetails;
            }
        }

        private void OnSelectedScatterplotChanged(IScatterplotRenderDetails previous, IScatterplotRenderDetails current)
        {
            SelectedScatterplotChanged?.Invoke(this, new SelectedScatterplotChangedEventArgs(previous, current));
        }
    }
}
