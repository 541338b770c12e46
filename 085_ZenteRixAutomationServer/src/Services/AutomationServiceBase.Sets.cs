/*
 * Exposes set-level automation calls: listing a set's composite sessions, finding its primary
 * session, reading, removing and renaming it, and switching its compare mode. Each call resolves
 * the set through FindSet with SetServiceFault inside CallOnMainThread. Results are returned as
 * DTOs, and changes are made either directly on the container controller or by sending a timeline
 * signal. InitSetService has no setup to do.
 */
using ZenteRix.Api;
using ZenteRix.Api.Core.Signals;
using ZenteRix.Api.Data.Sessions;
using ZenteRix.Api.Signals;
using ZenteRix.Api.Signals.Messages;
using ZenteRix.Automation.Api;
using ZenteRix.Automation.Api.Enums;
using ZenteRix.Automation.Api.Faults;
using ZenteRix.Automation.Api.Models;
using ZenteRix.Automation.Server.Properties;

namespace ZenteRix.Automation.Server.Services;

public partial class AutomationServiceBase
{
    public CompositeSession[] GetCompositeSessions(ObjectId setId)
    {
        return CallOnMainThread(() =>
            FindSet<SetServiceFault>(setId).CompositeSessions.Select((cs) => cs.ToDto()).ToArray()
        );
    }

    /// <summary>
    /// The first composite session flagged IsPrimary is returned; a set without one yields a
    /// NoPrimarySessionFound receiver fault.
    /// </summary>
    public CompositeSession GetPrimarySession(ObjectId setId)
    {
        return CallOnMainThread(() =>
        {
            ICompositeSessionController? csc = FindSet<SetServiceFault>(setId).CompositeSessions.FirstOrDefault((cs) => cs.IsPrimary);

            if (csc == null)
            {
                throw FaultFactory.CreateReceiverFault<SetServiceFault>(nameof(Resources.NoPrimarySessionFound), nameof(this.GetPrimarySession));
            }

            return csc.ToDto();
        });
    }

    public Set GetSet(ObjectId setId)
    {
        return CallOnMainThread(() =>
            FindSet<SetServiceFault>(setId).ToDto()
        );
    }

    public void RemoveSet(ObjectId setId)
    {
        CallOnMainThread(() =>
        {
            ICompositeSessionContainerController csc = FindSet<SetServiceFault>(setId);

            // The count check runs after the lookup, so an unknown id is reported first. When only
            // one container exists, removal is refused, so at least one set always remains.
            if (sessionService.CompositeSessionContainerControllers.Count == 1)
            {
                throw FaultFactory.CreateReceiverFault<SetServiceFault>(nameof(Resources.MinimumSetsReached), nameof(this.RemoveSet));
            }

            sessionService.RemoveCompositeSessionContainer(csc.InstanceIdentifier);
        });
    }

    public void RenameSet(ObjectId setId, string name)
    {
        // The name is checked on the calling thread before any main-thread work; on success only
        // the container's Alias changes.
        if (string.IsNullOrWhiteSpace(name))
        {
            throw FaultFactory.CreateSenderFault<InvalidArgumentFault>(new InvalidArgumentFault(nameof(name), Properties.Resources.NameCannotBeEmpty), "InvalidName", nameof(ISetService.RenameSet));
        }

        CallOnMainThread(() =>
        {
            ICompositeSessionContainerController csc = FindSet<SetServiceFault>(setId);

            csc.Alias = name;
        });
    }

    public void SetCompareMode(ObjectId setId, CompareModeType type)
    {
        CallOnMainThread(() =>
        {
            ICompositeSessionContainerController setCSC = FindSet<SetServiceFault>(setId);

            // The API enum is converted with ToDto and sent as a signal; nothing is returned to
            // confirm the switch.
            signalBus.Send(new TimelineCompareModeSignal(new CompareModeMessage(setCSC, type.ToDto())));
        });
    }

    private void InitSetService(IComponentResolver componentResolver)
    {
    }
}
