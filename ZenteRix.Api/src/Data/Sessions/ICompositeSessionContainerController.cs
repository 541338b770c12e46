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
        event EventHandler<ValueChangedEventArgs<AtlasColor>> SetColorChanged;

        event EventHandler<PrimaryCompositeSessionChangedEventArgs> PrimaryCompositeSessionChanged;

        event EventHandler<SessionStateChangedEventArgs> PrimaryCompositeSessionStateChanged;

        /// <summary>
        /// A composite session of the set was enabled or disabled.
        /// </summary>
        event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionEnabledChanged;

        /// <summary>
        /// A composite session joined the set.
        /// </summary>
        event EventHandler<CompositeSessionAddedEventArgs> CompositeSessionAdded;

        /// <summary>
        /// A composite session left the set.
        /// </summary>
        event EventHandler<CompositeSessionRemovedEventArgs> CompositeSessionRemoved;

        /// <summary>
        /// Raised before a composite session leaves the set.
        /// </summary>
        event EventHandler<CompositeSessionRemovedEventArgs> CompositeSessionRemoving;

        /// <summary>
        /// Raised once a composite session of the set was unloaded.
        /// </summary>
        event EventHandler<CompositeSessionRemovedEventArgs> CompositeSessionUnloaded;

        /// <summary>
        /// Raised before a composite session of the set is unloaded.
        /// </summary>
        event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionUnloading;

        /// <summary>
        /// The event definitions of the set's sessions changed.
        /// </summary>
        event EventHandler<CompositeSessionContainerControllerEventArgs> EventDefinitionsChanged;

        /// <summary>
        /// The error definitions of the set's sessions changed.
        /// </summary>
        event EventHandler<CompositeSessionContainerControllerEventArgs> ErrorDefinitionsChanged;

        event EventHandler<TimebaseChangedEventArgs> PrimaryCompositeSessionTimebaseChanged;

        /// <summary>
        /// The reference cursor of the set's primary composite session moved.
        /// </summary>
        event EventHandler PrimaryCompositeSessionReferencePointChanged;

        /// <summary>
        /// The reference cursor of the set's primary composite session was shown or hidden.
        /// </summary>
        event EventHandler PrimaryCompositeSessionReferenceCursorStateChanged;

        event EventHandler<PointChangedEventArgs> PrimaryCompositeSessionPointChanged;

        /// <summary>
        /// The parameters of one of the set's composite sessions changed.
        /// </summary>
        event EventHandler<CompositeSessionControllerEventArgs> ParametersChanged;

        /// <summary>
        /// A composite session was loaded into the set.
        /// </summary>
        event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionLoaded;

        CompositeSessionContainerIdentifier InstanceIdentifier { get; }

        CompositeSessionContainerKey Key { get; }

        int SetNumber { get; }

        /// <summary>
        /// The set as the workbook keeps it (its number and recorder mappings).
        /// </summary>
        ZenteRix.Api.Model.CompositeSessionContainerModel CompositeSessionContainerModel { get; }

        /// <summary>
        /// The set's number changed.
        /// </summary>
        event EventHandler<ValueChangedEventArgs<int>> SetNumberChanged;

        string Alias { get; set; }

        /// <summary>
        /// The set's alias changed.
        /// </summary>
        event EventHandler<ValueChangedEventArgs<string>> AliasChanged;

        string DisplayName { get; }

        bool IsAssociatedToDisplays { get; set; }

        /// <summary>
        /// The set's colour (a change raises <see cref="SetColorChanged"/>).
        /// </summary>
        AtlasColor SetColor { get; set; }

        /// <summary>
        /// The text on the set's flag: its number.
        /// </summary>
        string SetFlag { get; }

        IReadOnlyList<ICompositeSessionController> CompositeSessions { get; }

        ICompositeSessionController PrimaryCompositeSession { get; }

        IReadOnlyList<IParameter> Parameters { get; }

        /// <summary>
        /// The colour of the set's icon: the set colour, or the given colour when the set has none.
        /// </summary>
        AtlasColor GetContainerIconColor(AtlasColor defaultColor);

        /// <summary>
        /// Whether the set holds a primary composite session.
        /// </summary>
        bool IsPrimaryCompositeSessionAvailable();

        /// <summary>
        /// The parameter groups of the set's sessions.
        /// </summary>
        IEnumerable<IParameterGroup> ParameterGroups { get; }

        IEnumerable<IParameterSet> GetParametersForGroup(string groupIdentifier);

        /// <summary>
        /// The set's composite session with the key; null when it holds none.
        /// </summary>
        ICompositeSessionController GetCompositeSession(CompositeSessionKey compositeSessionKey);

        /// <summary>
        /// Whether the set compares laps of its sessions.
        /// </summary>
        bool InCompareMode { get; }

        void SetEnabled(CompositeSessionKey compositeSessionKey, bool enabled);

        /// <summary>
        /// Whether the set's panner plays or is paused.
        /// </summary>
        PanningState PannerState();

        void PlayPanner();

        /// <summary>
        /// Plays the panner for a display whose x axis follows the mapping, at the current rate.
        /// </summary>
        void PlayPanner(ZenteRix.Api.AxisMapping.IXAxisMappingInstance xAxisMappingInstance);

        /// <summary>
        /// Plays the panner at the rate (seconds of session a second; negative plays backwards).
        /// </summary>
        void PlayPanner(double rate, ZenteRix.Api.AxisMapping.IXAxisMappingInstance xAxisMappingInstance);

        /// <summary>
        /// The rate the panner plays at, as the last <see cref="PlayPanner(double, ZenteRix.Api.AxisMapping.IXAxisMappingInstance)"/> set it (1 until then).
        /// </summary>
        double PannerRate();

        /// <summary>
        /// Raised when the panner's state changed.
        /// </summary>
        event EventHandler<ZenteRix.Api.Data.Panning.PannerStateChangedEventArgs> PannerStateChanged;

        /// <summary>
        /// The order of the set's composite sessions changed.
        /// </summary>
        event EventHandler CompositeSessionOrderChanged;

        void PausePanner();

        /// <summary>
        /// Whether the set is shown on the timeline.
        /// </summary>
        bool IsOnTimeline { get; }

        event EventHandler<ValueChangedEventArgs<bool>> IsOnTimelineChanged;

        /// <summary>
        /// Whether the user pinned the set to the timeline.
        /// </summary>
        bool IsPinnedOnTimeline { get; set; }

        /// <summary>
        /// The set's name and the identifiers of its composite sessions, as a line of text.
        /// </summary>
        string GenerateSetDescription();

        /// <summary>
        /// A composite session of the set was put in another compare mode.
        /// </summary>
        event EventHandler<SessionCompareModeArgs> CompositeSessionCompareModeChanged;

        /// <summary>
        /// Puts the composite session with the key in the compare mode, comparing the lap (by id) of the session with the key.
        /// </summary>
        void SetSessionCompareMode(CompositeSessionKey compositeSessionKey, SessionCompareMode sessionCompareMode, SessionKey sessionKey, int lapId);
    }
}
