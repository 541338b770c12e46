/*
 * Keeps display sets keyed by instance identifier and tracks one selected set. It raises
 * SelectedDisplaySetChanged with the previous and current set whenever the selection changes.
 * Adding the first set selects it. A set raising IsSelectedChanged while reporting IsSelected
 * becomes the selection. Removing the selected set moves the selection to any remaining set, or to
 * null when none is left.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Plugins.DisplaySetHelper.Interfaces;

namespace ZenteRix.Plugins.DisplaySetHelper.DisplaySets
{
    public sealed class DisplayModel : IDisplayModel
    {
        private readonly ConcurrentDictionary<Guid, IDisplaySet> displaySets =
            new ConcurrentDictionary<Guid, IDisplaySet>();

        private IDisplaySet selectedDisplaySet;

        public DisplayModel(ILogger logger)
        {
            this.Logger = logger;
        }

        public event EventHandler<SelectedChangedEventArgs> SelectedDisplaySetChanged;

        public ICollection<IDisplaySet> DisplaySets
        {
            get { return this.displaySets.Values; }
        }

        public ILogger Logger { get; }

        public IDisplaySet SelectedDisplaySet
        {
            get { return this.selectedDisplaySet; }
            // Assigning the current set again raises no event.
            private set
            {
                if (this.SelectedDisplaySet == value)
                {
                    return;
                }

                IDisplaySet previous = this.selectedDisplaySet;
                this.selectedDisplaySet = value;
                this.OnSelectedChanged(previous, this.selectedDisplaySet);
            }
        }

        public Guid SelectedDisplaySetIdentifier
        {
            get { return this.SelectedDisplaySet?.InstanceIdentifier ?? Guid.Empty; }
        }

        public void AddDisplaySet(IDisplaySet displaySet)
        {
            // A duplicate identifier is logged and rejected before subscribing, so the existing
            // set keeps its handler.
            if (!this.displaySets.TryAdd(displaySet.InstanceIdentifier, displaySet))
            {
                this.Logger.Error($"Failed to add display set for parameter set {displaySet.InstanceIdentifier}");
                return;
            }

            displaySet.IsSelectedChanged += this.HandleParameterDisplaySetSelectedChanged;

            if (this.SelectedDisplaySet == null)
            {
                this.SelectedDisplaySet = displaySet;
            }
        }

        public IDisplaySet GetDisplaySetFromParameter(IParameterController parameter)
        {
            // Parameters are matched by reference with ==. When several sets contain the
            // parameter, which one is returned depends on the dictionary's enumeration order; null
            // is returned when none does.
            return this.DisplaySets.FirstOrDefault(x => x.ParameterControllers.Any(y => y == parameter));
        }

        public IDisplaySet RemoveDisplaySet(Guid identifier)
        {
            if (!this.displaySets.TryRemove(identifier, out IDisplaySet displaySet))
            {
                this.Logger.Warning("Failed to remove parameter set instance: {0}", identifier);
                return null;
            }

            displaySet.IsSelectedChanged -= this.HandleParameterDisplaySetSelectedChanged;

            // The replacement is an arbitrary remaining set, since ConcurrentDictionary does not
            // guarantee an order. It is null when the model is empty, which makes
            // SelectedDisplaySetIdentifier return Guid.Empty.
            if (this.SelectedDisplaySetIdentifier == identifier)
            {
                this.SelectedDisplaySet = this.displaySets.Values.FirstOrDefault();
            }

            return displaySet;
        }

        public bool TryGetDisplaySet(Guid identifier, out IDisplaySet loadmap)
        {
            return this.displaySets.TryGetValue(identifier, out loadmap);
        }

        private void HandleParameterDisplaySetSelectedChanged(object sender, EventArgs eventArgs)
        {
            if (!(sender is IDisplaySet parameterDisplaySetController))
            {
                return;
            }

            // The sender is looked up by identifier, so only a set held by this model can become
            // selected.
            IDisplaySet displaySet = this.displaySets.Values.FirstOrDefault(x =>
                x.InstanceIdentifier == parameterDisplaySetController.InstanceIdentifier);

            // A set reporting that it is no longer selected does not clear the model's selection.
            if (displaySet == null || !displaySet.IsSelected)
            {
                return;
            }

            this.SelectedDisplaySet = displaySet;
        }

        private void OnSelectedChanged(IDisplaySet previous, IDisplaySet current)
        {
            this.SelectedDisplaySetChanged?.Invoke(this, new SelectedChangedEventArgs(previous, current));
        }
    }
}
