/*
 * Builds a tree of constant groups and the list of constants shown for the selected group. The
 * tree is a general root holding a global group and a session group, whose children are one group
 * per loaded session. Constant add, remove and replace events from the function service and
 * session load and unload signals all post a group rebuild to a throttle. That rebuild recomputes
 * the selected group's constants and then the filtered list. Selecting a group recomputes
 * constants at once, without the throttle. Dispose releases the signal subscriptions and detaches
 * the function service handlers.
 */
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;

using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data;
using ZenteRix.Api.Data.Functions;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Signals;
using ZenteRix.Plugins.GroupedBrowser.Interfaces;
using ZenteRix.Plugins.GroupedBrowser.Models;
using ZenteRix.Plugins.GroupedBrowser.Properties;

namespace ZenteRix.Plugins.GroupedBrowser.Controllers;

internal sealed class ConstantBrowserController : IDisposable, IConstantBrowserController
{
	/// <summary>
	/// Throttle window in milliseconds (4000, i.e. four seconds), handed to the throttle factory in
	/// the constructor.
	/// </summary>
	private const double MinimumConfigurationUpdateInterval = 4000;
	/// <summary>
	/// Holds the signal bus subscriptions so Dispose can release them together.
	/// </summary>
	private readonly CompositeDisposable compositeDisposable;
	private readonly IInvalidateThrottle<Action> configurationUpdateThrottle;
	private readonly IFunctionService functionService;
	private readonly ISessionService sessionService;
	private readonly ISignalBus signalBus;
	private IReadOnlyList<IBrowserGroupItem> filtered;
	private IReadOnlyList<IBrowserGroup> groups;
	private IBrowserGroup selectedGroup;
	/// <summary>
	/// Constants computed for the selected group by RefreshConstants; RefreshFiltered copies them
	/// into Filtered.
	/// </summary>
	private IReadOnlyList<ConstantBrowserGroupItem> selectedGroupConstants;

	public ConstantBrowserController(IInvalidateThrottleFactory invalidateThrottleFactory, ISessionService sessionService, ISignalBus signalBus, IFunctionService functionService)
	{
		this.compositeDisposable = new CompositeDisposable();
		// The throttle hands each posted action to ThrottledRefresh, which simply invokes it.
		this.configurationUpdateThrottle = invalidateThrottleFactory.Create<Action>(this.ThrottledRefresh, TimeSpan.FromMilliseconds(MinimumConfigurationUpdateInterval));

		this.sessionService = sessionService;
		this.signalBus = signalBus;
		this.functionService = functionService;

		// Groups are built once, synchronously, before any event or signal can trigger a rebuild.
		this.RefreshGroups();

		this.SubscribeToSignals();
		this.SubscribeToEvents();
	}

	/// <inheritdoc />
	public event EventHandler<BrowserGroupItemActionRequestedEventArgs> BrowserGroupItemActionRequested;

	/// <inheritdoc />
	public event EventHandler FilteredRefreshed;

	/// <inheritdoc />
	public event EventHandler GroupsRefreshed;

	/// <inheritdoc />
	public event PropertyChangedEventHandler PropertyChanged;

	/// <inheritdoc />
	public IReadOnlyList<IBrowserGroupItem> Filtered
	{
		get => this.filtered;
		private set
		{
			// We should't null out the filter list, unless things have been set.
			if (value == null ||
				(value.Count == 0 && (this.filtered == null || this.filtered.Count == 0)))
			{
				return;
			}

			// Reached for any non-empty list, or for an empty one replacing a non-empty list (3
			// items to 0 stores and notifies; 0 to 0 does nothing); the event fires even if the
			// contents are unchanged.
			this.filtered = value;
			this.FilteredRefreshed?.Invoke(this, EventArgs.Empty);
		}
	}

	/// <inheritdoc />
	public IReadOnlyList<IBrowserGroup> Groups
	{
		get => this.groups;
		set
		{
			// We should't null out the groups list, unless things have been set.
			if (value == null ||
				(value.Count == 0 && (this.groups == null || this.groups.Count == 0)))
			{
				return;
			}

			// Same rule as Filtered: null is ignored, and an empty list is kept only when it
			// replaces a non-empty one.
			this.groups = value;
			this.GroupsRefreshed?.Invoke(this, EventArgs.Empty);
		}
	}

	/// <inheritdoc />
	public IBrowserGroup SelectedGroup
	{
		get => this.selectedGroup;
		set
		{
			// Reselecting the same group does nothing; otherwise constants are recomputed
			// immediately, bypassing the throttle.
			if (Equals(this.selectedGroup, value))
			{
				return;
			}

			this.selectedGroup = value;
			this.OnPropertyChanged();

			this.RefreshConstants();
		}
	}

	/// <inheritdoc />
	public void Dispose()
	{
		this.compositeDisposable.Dispose();
		this.UnsubscribeToEvents();
	}

	/// <inheritdoc />
	public void ActionItem(IBrowserGroupItem browserGroupItem)
	{
		// Only constant items present in the current filtered list are forwarded; anything else is
		// dropped without notice.
		if (browserGroupItem is not ConstantBrowserGroupItem)
		{
			return;
		}

		if (!this.Filtered.Contains(browserGroupItem))
		{
			return;
		}

		this.BrowserGroupItemActionRequested?.Invoke(this, new BrowserGroupItemActionRequestedEventArgs(browserGroupItem));
	}

	/// <summary>
	/// This and the other four handlers ignore their arguments and queue a full rebuild through the
	/// throttle.
	/// </summary>
	private void HandleConstantAdded(object sender, ConstantEventArgs e)
	{
		this.StartRefresh();
	}

	private void HandleConstantRemoved(object sender, ConstantEventArgs e)
	{
		this.StartRefresh();
	}

	private void HandleConstantReplaced(object sender, ConstantEventArgs e)
	{
		this.StartRefresh();
	}

	private void HandleSessionLoaded(SessionLoaded obj)
	{
		this.StartRefresh();
	}

	private void HandleSessionUnloaded(SessionUnloaded obj)
	{
		this.StartRefresh();
	}

	[NotifyPropertyChangedInvocator]
	private void OnPropertyChanged([CallerMemberName] string propertyName = null)
	{
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	private void RefreshConstants()
	{
		var filteredItems = Enumerable.Empty<ConstantBrowserGroupItem>();
		var constantGroup = this.SelectedGroup as ConstantBrowserGroup;

		// For any selection other than a constant group or All, selectedGroupConstants is left as
		// it was, and RefreshFiltered then sets Filtered to an empty array.
		if (constantGroup == null &&
			!Equals(this.SelectedGroup, BrowserGroup.All))
		{
			this.RefreshFiltered();
			return;
		}

		// All and the general root show both global and session constants. The global group shows
		// only global constants and the session group only session constants. Any other constant
		// group, which is a single session, shows neither and uses the lookup below.
		var showGlobal = Equals(this.SelectedGroup, BrowserGroup.All) ||
						 constantGroup.Identifier == Resources.ConstantsGlobalGroupIdentifier ||
						 constantGroup.Identifier == Resources.ConstantsGroupIdentifier;
		var showSessions = Equals(this.SelectedGroup, BrowserGroup.All) ||
						   constantGroup.Identifier == Resources.ConstantsSessionGroupIdentifier ||
						   constantGroup.Identifier == Resources.ConstantsGroupIdentifier;

		if (showGlobal)
		{
			// Only definitions of type ConstantType.Constant come from the function service; Union
			// drops items that compare equal.
			filteredItems = filteredItems.Union(this.functionService.ConstantDefinitions
				.Where(x => x.Type == ConstantType.Constant)
				.Select(x => new ConstantBrowserGroupItem(x)));
		}

		if (showSessions)
		{
			// Sessions reachable from several containers are kept once by key string before their
			// constants are wrapped.
			filteredItems = filteredItems.Union(this.sessionService.CompositeSessionContainerControllers
				.SelectMany(x => x.CompositeSessions.SelectMany(y => y.SessionControllers))
				.DistinctBy(x => x.Key.ToString())
				.SelectMany(x => x.Constants.Select(y => new ConstantBrowserGroupItem(y)))
				.Distinct());
		}

		if (!showGlobal && !showSessions)
		{
			// A per-session group's identifier is the key string set in RefreshGroups, so the
			// first session with a matching key supplies the constants; no match gives an empty
			// list.
			var session = this.sessionService.CompositeSessionContainerControllers
				.SelectMany(x => x.CompositeSessions.SelectMany(y => y.SessionControllers))
				.FirstOrDefault(x => x.Key.ToString().Equals(constantGroup.Identifier));

			filteredItems = session?.Constants.Select(y => new ConstantBrowserGroupItem(y)) ?? Enumerable.Empty<ConstantBrowserGroupItem>();
		}

		// Materialised once, so later reads see a fixed list rather than re-running the query.
		this.selectedGroupConstants = filteredItems.ToList();

		this.RefreshFiltered();
	}

	private void RefreshFiltered()
	{
		if (!(this.selectedGroup is ConstantBrowserGroup) &&
			!Equals(this.SelectedGroup, BrowserGroup.All))
		{
			this.Filtered = Array.Empty<ConstantBrowserGroupItem>();
			return;
		}

		// A new list is created on each call, so the setter stores a fresh reference and notifies
		// whenever it is non-empty.
		this.Filtered = this.selectedGroupConstants.ToList();
	}

	private void RefreshGroups()
	{
		// A new tree is built on every call; SelectedGroup is not reset here, and RefreshConstants
		// recomputes against the current selection.
		var generalItem = new ConstantBrowserGroup(Resources.ConstantsGroupIdentifier, Resources.ConstantsGroupName);
		var globalItem = new ConstantBrowserGroup(Resources.ConstantsGlobalGroupIdentifier, Resources.ConstantsGlobalGroupName);
		generalItem.Add(globalItem);

		var sessionItem = new ConstantBrowserGroup(Resources.ConstantsSessionGroupIdentifier, Resources.ConstantsSessionGroupName);
		generalItem.Add(sessionItem);

		// One child per distinct session key string, named after the session; these identifiers
		// are what RefreshConstants matches against.
		sessionItem.Add(this.sessionService.CompositeSessionContainerControllers
			.SelectMany(x => x.CompositeSessions.SelectMany(x => x.SessionControllers))
			.Select(x => new ConstantBrowserGroup(x.Key.ToString(), x.Name))
			.DistinctBy(x => x.Identifier)
			.ToList());

		this.Groups = new List<IBrowserGroup>
		{
			generalItem
		};

		this.RefreshConstants();
	}

	private void StartRefresh()
	{
		// Posts the rebuild to the throttle instead of running it now, so bursts of events need
		// not each rebuild the tree.
		this.configurationUpdateThrottle.Post(this.RefreshGroups);
	}

	private void Subscribe<T>(Action<T> action) where T : ISignal
	{
		// Each subscription returned by the signal bus is kept for disposal.
		this.compositeDisposable.Add(this.signalBus.Subscribe(action));
	}

	private void SubscribeToEvents()
	{
		this.functionService.ConstantAdded += HandleConstantAdded;
		this.functionService.ConstantRemoved += HandleConstantRemoved;
		this.functionService.ConstantReplaced += HandleConstantReplaced;
	}

	private void SubscribeToSignals()
	{
		this.Subscribe<SessionUnloaded>(HandleSessionUnloaded);
		this.Subscribe<SessionLoaded>(this.HandleSessionLoaded);
	}

	private void ThrottledRefresh(Action action)
	{
		action.Invoke();
	}

	private void UnsubscribeToEvents()
	{
		// Detaches exactly the handlers attached in SubscribeToEvents.
		this.functionService.ConstantAdded -= HandleConstantAdded;
		this.functionService.ConstantRemoved -= HandleConstantRemoved;
		this.functionService.ConstantReplaced -= HandleConstantReplaced;
	}
}
