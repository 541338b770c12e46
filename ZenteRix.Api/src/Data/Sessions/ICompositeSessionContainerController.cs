using System;
using System.Collections.Generic;
using SELNEVO.Core;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Parameters;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// A set: the composite sessions loaded together, one of them primary, numbered and named for the user.
    /// </summary>
    public interface ICompositeSessionContainerController
    {
        event EventHandler SetColorChanged;

        event EventHandler<PrimaryCompositeSessionChangedEventArgs> PrimaryCompositeSessionChanged;

        event EventHandler<SessionStateChangedEventArgs> PrimaryCompositeSessionStateChanged;

        event EventHandler<TimebaseChangedEventArgs> PrimaryCompositeSessionTimebaseChanged;

        event EventHandler<PointChangedEventArgs> PrimaryCompositeSessionPointChanged;

        CompositeSessionContainerIdentifier InstanceIdentifier { get; }

        CompositeSessionContainerKey Key { get; }

        int SetNumber { get; }

        string Alias { get; set; }

        string DisplayName { get; }

        bool IsAssociatedToDisplays { get; }

        AtlasColor SetColor { get; }

        IReadOnlyList<ICompositeSessionController> CompositeSessions { get; }

        ICompositeSessionController PrimaryCompositeSession { get; }

        IReadOnlyCollection<IParameter> Parameters { get; }

        /// <summary>
        /// The colour of the set's icon: the set colour, or the given colour when the set has none.
        /// </summary>
        AtlasColor GetContainerIconColor(AtlasColor defaultColor);

        /// <summary>
        /// Whether the set holds a primary composite session.
        /// </summary>
        bool IsPrimaryCompositeSessionAvailable();

        void SetEnabled(CompositeSessionKey compositeSessionKey, bool enabled);

        /// <summary>
        /// Whether the set's panner plays or is paused.
        /// </summary>
        PanningState PannerState();

        void PlayPanner();

        void PausePanner();
    }
}
