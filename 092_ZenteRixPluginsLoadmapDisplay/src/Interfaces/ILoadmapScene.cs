/*
 * Contract for an updateable, disposable scene that holds loadmap display sets keyed by instance
 * Guid. It tracks a current session and bucket counts, and exposes colour bar limits with a change
 * event.
 */
using System;
using System.Collections.Generic;

using ZenteRix.Api;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Plugins.DisplaySetHelper.Interfaces;

namespace ZenteRix.Plugins.LoadmapDisplay.Interfaces
{
  interface ILoadmapScene : IUpdateable, IDisposable
  {
    event EventHandler ColorBarLimitsChanged;
    double ColorBarMaximum { get; }
    double ColorBarMinimum { get; }
    ICompositeSessionContainerController CompositeSessionContainerController { get; set; }
    string Identity { get; set; }
    bool IsActive { get; set; }
    bool ShouldUpdate { get; set; }
    int XBucketCount { get; set; }
    int YBucketCount { get; set; }

    /// <summary>
    /// Display sets are added as whole objects, but they are looked up, removed and updated only by
    /// their instance Guid.
    /// </summary>
    void AddLoadmapDisplaySet(IDisplaySet loadmapDisplaySet);
    bool ContainsParameterDisplaySet(Guid instanceIdentifier);
    void RemoveDisplaySet(Guid instanceIdentifier);
    void RemoveDisplaySets(IEnumerable<Guid> instanceIdentifiers);
    void Reset();
    void SetCurrentSession(ICompositeSessionController primarySession);
    void ToggleSelectedLoadmapVisibility();
    void UpdateDisplaySetDataResult(Guid instanceIdentifier);
    void UpdateLimits(Guid instanceIdentifier);
  }
}
