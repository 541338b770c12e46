/*
 * Builds the dashboard's context menu for loading a live session into a composite session set, and
 * turns a chosen entry or a direct Load call into a queued session load request.
 * GetContextMenuItems wraps each existing set container, plus a "new set" entry, in a command that
 * carries a SessionTarget. When that command runs, LoadSessionToSet looks up the session by key,
 * gathers the parameters on visible workbook pages and hands off to LoadInternal. LoadInternal,
 * which Load also uses, builds the request through the factories and passes it to the session
 * service, signalling the active set first when the strategy asks for it.
 */
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Core.System;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Data.Workflows;
using ZenteRix.Api.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.Menu;
using ZenteRix.Api.Presentation.Workbooks;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces;
using ZenteRix.Plugins.Dashboard.Viewer.Interfaces.Services;
using ZenteRix.Plugins.Dashboard.Viewer.Properties;
using SELNEVO.Core;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using SetActiveSetAssociation = ZenteRix.Api.Data.Sessions.SetActiveSetAssociation;

namespace ZenteRix.Plugins.Dashboard.Viewer.SessionLoading;

/// <summary>
/// Each instance gets a fresh Guid and a fixed display name; the class holds no resources of its
/// own, so disposal does nothing.
/// </summary>
internal sealed class Atlas10SessionLoader : DisposableBase, ISessionLoader, IDisposable
{
  private readonly IContextMenuManager contextMenuManager;
  private readonly IDashboardService dashboardService;
  private readonly ISessionLoadRequestFactory sessionLoadRequestFactory;
  private readonly ISessionService sessionService;
  private readonly ISessionSummaryFactory sessionSummaryFactory;
  private readonly ISignalBus signalBus;
  private readonly IWorkbookService workbookService;

  public Atlas10SessionLoader(
    IContextMenuManager contextMenuManager,
    IDashboardService dashboardService,
    ISessionService sessionService,
    ISessionSummaryFactory sessionSummaryFactory,
    ISessionLoadRequestFactory sessionLoadRequestFactory,
    ISignalBus signalBus,
    IWorkbookService workbookService)
  {
    this.contextMenuManager = contextMenuManager;
    this.dashboardService = dashboardService;
    this.sessionService = sessionService;
    this.sessionSummaryFactory = sessionSummaryFactory;
    this.sessionLoadRequestFactory = sessionLoadRequestFactory;
    this.signalBus = signalBus;
    this.workbookService = workbookService;
    this.InstanceIdentifier = Guid.NewGuid();
    this.Name = "ATLAS 10";
  }

  public Guid InstanceIdentifier { get; }

  public string Name { get; }

  /// <summary>
  /// Returns either an empty list or a single "add to set" item. That item's submenu has one entry
  /// per current composite container, followed by a "new set" entry, and each entry's command runs
  /// LoadSessionToSet with its own SessionTarget as the parameter.
  /// </summary>
  public IList<IContextMenuItemViewModel> GetContextMenuItems(
    string selectedSessionKey)
  {
    List<IContextMenuItemViewModel> contextMenuItems = new List<IContextMenuItemViewModel>();
    // A key equal to string.Empty yields an empty list, so no load entries are offered.
    if (selectedSessionKey != string.Empty)
    {
      IContextMenuItemViewModel contextMenuItemViewModel1 = this.contextMenuManager.CreateMenuItem(Resources.MenuItemAddToSet, false, null, null, null);
      foreach (ICompositeSessionContainerController containerController in this.sessionService.CompositeSessionContainerControllers)
      {
        // The target pins this existing container, so the session is loaded into that set; the
        // entry's icon is tinted with the set's colour.
        Atlas10SessionLoader.SessionTarget sessionTarget = new Atlas10SessionLoader.SessionTarget()
        {
          SessionKey = selectedSessionKey,
          CompositeSessionContainerController = containerController
        };
        IContextMenuItemViewModel contextMenuItemViewModel2 = this.contextMenuManager.CreateMenuItem(containerController.DisplayName, false, new DelegateCommand<Atlas10SessionLoader.SessionTarget>(new Action<Atlas10SessionLoader.SessionTarget>(this.LoadSessionToSet), null), sessionTarget, IconGenerator.CreateSessionTagIcon(containerController.SetColor));
        contextMenuItemViewModel1.AddSubMenu(contextMenuItemViewModel2);
      }
      // Leaving CompositeSessionContainerController null makes LoadInternal create a new container
      // through AddCompositeSessionContainer.
      Atlas10SessionLoader.SessionTarget sessionTarget1 = new Atlas10SessionLoader.SessionTarget()
      {
        SessionKey = selectedSessionKey
      };
      IContextMenuItemViewModel contextMenuItemViewModel3 = this.contextMenuManager.CreateMenuItem(Resources.MenuItemAddToNewSet, false, new DelegateCommand<Atlas10SessionLoader.SessionTarget>(new Action<Atlas10SessionLoader.SessionTarget>(this.LoadSessionToSet), null), sessionTarget1, null);
      contextMenuItemViewModel1.AddSubMenu(contextMenuItemViewModel3);
      contextMenuItems.Add(contextMenuItemViewModel1);
    }
    return contextMenuItems;
  }

  /// <summary>
  /// Public entry point: the caller supplies the strategy and parameter list, and a null target
  /// means a new container is added.
  /// </summary>
  public void Load(
    IDashboardLiveSession session,
    IList<string> parameterIdentifiersToLoad,
    SessionLoadStrategy sessionLoadStrategy,
    ICompositeSessionContainerController target)
  {
    this.LoadInternal(session, parameterIdentifiersToLoad, sessionLoadStrategy, target);
  }

  protected override void OnDisposeManagedResources()
  {
  }

  /// <summary>
  /// Runs in this order: summarise the session, pick or create the container, build the request,
  /// apply the strategy flags, then queue. If the summary factory or AddCompositeSessionContainer
  /// yields null, it returns early, and nothing is queued or signalled.
  /// </summary>
  private void LoadInternal(
    IDashboardLiveSession session,
    IList<string> parameterIdentifiersToLoad,
    SessionLoadStrategy sessionLoadStrategy,
    ICompositeSessionContainerController target)
  {
    ISessionSummary sessionSummary = this.sessionSummaryFactory.Create(session);
    if (sessionSummary == null)
      return;
    ICompositeSessionContainerController sessionContainerController = target ?? this.sessionService.AddCompositeSessionContainer();
    if (sessionContainerController == null)
      return;
    // The request addresses the container by its InstanceIdentifier and carries a database context
    // built from the session's connection string and the summary's associate keys.
    ISessionLoadRequest loadRequest = this.sessionLoadRequestFactory.Create(sessionContainerController.InstanceIdentifier, CompositeSessionIdentifier.Empty, sessionSummary, new DatabaseSessionLoadRequestContext(session.ConnectionString, sessionSummary.AssociateKeys), sessionLoadStrategy, Guid.Empty);
    // With the Explicit flag, the set is made active by sending its SetNumber over the signal bus
    // before the request is queued.
    if (sessionLoadStrategy.HasFlag(SessionLoadStrategy.Explicit))
      this.signalBus.Send<SetActiveSetAssociation>(new SetActiveSetAssociation(new int?(sessionContainerController.SetNumber)));
    // UnloadAll is honoured by flagging the request to clear its container; the flags are tested
    // independently, so a strategy holding both does both.
    if (sessionLoadStrategy.HasFlag(SessionLoadStrategy.UnloadAll))
      loadRequest.ClearContainer = true;
    this.sessionService.QueueSessionLoadRequest(loadRequest, parameterIdentifiersToLoad);
  }

  /// <summary>
  /// Command handler for the menu entries. If GetSession returns null for the key, it ends quietly;
  /// otherwise every parameter on visible workbook pages is loaded with the Append strategy into
  /// the chosen set, or into a new set when the container is null.
  /// </summary>
  private void LoadSessionToSet(Atlas10SessionLoader.SessionTarget sessionTarget)
  {
    IDashboardLiveSession session = this.dashboardService.GetSession(sessionTarget.SessionKey);
    if (session == null)
      return;
    IList<string> parameterIdentifiersToLoad = this.workbookService.GetAllParametersOnVisiblePages();
    this.LoadInternal(session, parameterIdentifiersToLoad, SessionLoadStrategy.Append, sessionTarget.CompositeSessionContainerController);
  }

  /// <summary>
  /// Command parameter that pairs a session key with its destination container; a null container
  /// stands for a new set.
  /// </summary>
  private struct SessionTarget
  {
    public string SessionKey;
    public ICompositeSessionContainerController CompositeSessionContainerController;
  }
}
