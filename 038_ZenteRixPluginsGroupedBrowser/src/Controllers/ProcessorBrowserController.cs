/*
 * Presents processors as one browser group: construction builds a single processor group from
 * resource strings, and setting SelectedGroup rebuilds the item list from the function service's
 * processor references. Filtered and Groups raise their refresh events when they change, and
 * ActionItem forwards an action request as an event only for a processor item that is in the
 * current list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;
using ZenteRix.Plugins.GroupedBrowser.Models;
using Properties = ZenteRix.Plugins.GroupedBrowser.Properties;
namespace ZenteRix.Plugins.GroupedBrowser.Controllers
{
	internal sealed class ProcessorBrowserController : IProcessorBrowserController, IGroupedBrowserController
	{
		private readonly IFunctionService functionService;
		private IReadOnlyList<IBrowserGroupItem> filtered;
		private IReadOnlyList<IBrowserGroup> groups;
		private IBrowserGroup selectedGroup;

		public event EventHandler<BrowserGroupItemActionRequestedEventArgs> BrowserGroupItemActionRequested;
		public event EventHandler FilteredRefreshed;
		public event EventHandler GroupsRefreshed;
		public event PropertyChangedEventHandler PropertyChanged;

		public IReadOnlyList<IBrowserGroupItem> Filtered
		{
			get => filtered;
			set
			{
				// && binds tighter than ||, so null is always ignored, and an empty list is
				// ignored only when the current one is also null or empty; for example, replacing
				// three items with none still assigns and raises FilteredRefreshed.
				if (value == null || value.Count == 0 && (filtered == null || filtered.Count == 0))
					return;

				filtered = value;

				FilteredRefreshed?.Invoke(this, EventArgs.Empty);
			}
		}

		public IReadOnlyList<IBrowserGroup> Groups
		{
			get => groups;
			set
			{
				if (value == null || value.Count == 0 && (groups == null || groups.Count == 0))
					return;

				groups = value;

				GroupsRefreshed?.Invoke(this, EventArgs.Empty);
			}
		}

		public IBrowserGroup SelectedGroup
		{
			get => selectedGroup;
			set
			{
				// The static Equals treats two nulls as equal, so setting the same group again
				// raises no PropertyChanged and does not rebuild the list.
				if (Equals(SelectedGroup, value)) return;

				selectedGroup = value;
				OnPropertyChanged();

				RefreshFiltered();
			}
		}

		public ProcessorBrowserController(IFunctionService functionService)
		{
			this.functionService = functionService;
			// Runs inside the constructor, before anyone can subscribe, so this first
			// GroupsRefreshed reaches no handler.
			RefreshGroups();
		}

		public void ActionItem(IBrowserGroupItem browserGroupItem)
		{
			if (!(browserGroupItem is ProcessorBrowserGroupItem))
				return;

			// When Filtered is null, ?. yields null, which is not true, so the method returns
			// without raising anything.
			if (Filtered?.Contains(browserGroupItem) != true)
				return;

			BrowserGroupItemActionRequested?.Invoke(this, new BrowserGroupItemActionRequestedEventArgs(browserGroupItem));
		}

		[NotifyPropertyChangedInvocator]
		private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

		private void RefreshFiltered()
		{
			// Any other selection, including null, produces an empty list.
			if (!(SelectedGroup is ProcessorBrowserGroup) && !Equals(SelectedGroup, BrowserGroup.All))
			{
				Filtered = Array.Empty<IBrowserGroupItem>();
				return;
			}

			// Each call wraps every reference in a new item object.
			Filtered = functionService.GetProcessorReferences().Select(x => new ProcessorBrowserGroupItem(x)).ToList();
		}

		private void RefreshGroups()
		{
			var identifier = Properties.Resources.ProcessorsGroupIdentifier;
			var name = Properties.Resources.ProcessorsGroupName;

			var processorGroup = new ProcessorBrowserGroup(identifier, name);

			Groups = new List<IBrowserGroup> {processorGroup};
		}
	}
}
