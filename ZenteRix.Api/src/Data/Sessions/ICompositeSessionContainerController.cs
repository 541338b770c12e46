using System;
using System.Collections.Generic;
using SELNEVO.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// A set: the composite sessions loaded together, one of them primary, numbered and named for the user.
    /// </summary>
    public interface ICompositeSessionContainerController
    {
        event EventHandler SetColorChanged;

        event EventHandler<TimebaseChangedEventArgs> PrimaryCompositeSessionTimebaseChanged;

        event EventHandler<PointChangedEventArgs> PrimaryCompositeSessionPointChanged;

        CompositeSessionContainerIdentifier InstanceIdentifier { get; }

        CompositeSessionContainerKey Key { get; }

        int SetNumber { get; }

        string Alias { get; }

        string DisplayName { get; }

        bool IsAssociatedToDisplays { get; }

        IReadOnlyList<ICompositeSessionController> CompositeSessions { get; }

        ICompositeSessionController PrimaryCompositeSession { get; }

        IReadOnlyCollection<IParameter> Parameters { get; }

        void SetEnabled(CompositeSessionKey compositeSessionKey, bool enabled);
    }
}
