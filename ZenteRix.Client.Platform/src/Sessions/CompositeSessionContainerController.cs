using System;
using System.Collections.Generic;
using System.Linq;
using SELNEVO.Core;
using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Core.Sessions;
using ZenteRix.Api.Data.Panning;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Sessions;

namespace ZenteRix.Client.Platform.Sessions
{
    /// <summary>
    /// A set: the composite sessions loaded into it (the first primary one leads), its number and colour
    /// (the system colours in turn by number), its alias, and its panner.
    /// </summary>
    public sealed class CompositeSessionContainerController : ICompositeSessionContainerController
    {
        private readonly List<ICompositeSessionController> compositeSessions = new List<ICompositeSessionController>();
        private PanningState pannerState = PanningState.NotPanning;

        public CompositeSessionContainerController(int setNumber)
        {
            SetNumber = setNumber;
            InstanceIdentifier = new CompositeSessionContainerIdentifier(Guid.NewGuid());
            Key = CompositeSessionContainerKey.NewKey();
            SetColor = AtlasColors.AtlasSystemColours[(setNumber - 1) % AtlasColors.AtlasSystemColours.Length];
        }

        public event EventHandler<ValueChangedEventArgs<AtlasColor>> SetColorChanged;

        public event EventHandler<PrimaryCompositeSessionChangedEventArgs> PrimaryCompositeSessionChanged;

        public event EventHandler<SessionStateChangedEventArgs> PrimaryCompositeSessionStateChanged;

        public event EventHandler<CompositeSessionControllerEventArgs> CompositeSessionEnabledChanged;

        public event EventHandler<CompositeSessionRemovedEventArgs> CompositeSessionRemoved;

        public event EventHandler<CompositeSessionRemovedEventArgs> CompositeSessionRemoving;

        public event EventHandler<CompositeSessionRemovedEventArgs> CompositeSessionUnloaded;

        public event EventHandler<TimebaseChangedEventArgs> PrimaryCompositeSessionTimebaseChanged;

        public event EventHandler<PointChangedEventArgs> PrimaryCompositeSessionPointChanged;

        public CompositeSessionContainerIdentifier InstanceIdentifier { get; }

        public CompositeSessionContainerKey Key { get; }

        public int SetNumber { get; }

        public string Alias { get; set; }

        /// <summary>
        /// The alias, else "Set n".
        /// </summary>
        public string DisplayName => string.IsNullOrEmpty(Alias) ? $"Set {SetNumber}" : Alias;

        public bool IsAssociatedToDisplays { get; set; }

        public AtlasColor SetColor { get; }

        public IReadOnlyList<ICompositeSessionController> CompositeSessions => compositeSessions.ToList();

        public ICompositeSessionController PrimaryCompositeSession =>
            compositeSessions.FirstOrDefault(s => s.IsPrimary) ?? compositeSessions.FirstOrDefault();

        /// <summary>
        /// The parameters of the set's sessions, each identifier once.
        /// </summary>
        public IReadOnlyList<IParameter> Parameters =>
            compositeSessions.SelectMany(s => s.Parameters).GroupBy(p => p.Identifier).Select(g => g.First()).ToList();

        /// <summary>
        /// The set's colour while it holds sessions, else the default.
        /// </summary>
        public AtlasColor GetContainerIconColor(AtlasColor defaultColor)
        {
            return compositeSessions.Count > 0 ? SetColor : defaultColor;
        }

        public bool InCompareMode => compositeSessions.Any(s => s.SessionCompareMode != SessionCompareMode.None);

        public ICompositeSessionController GetCompositeSession(CompositeSessionKey compositeSessionKey)
        {
            return compositeSessions.FirstOrDefault(s => s.Key == compositeSessionKey);
        }

        public IEnumerable<IParameterGroup> ParameterGroups =>
            compositeSessions.SelectMany(s => s.ParameterGroups).GroupBy(g => g.Identifier).Select(g => g.First()).ToList();

        public IEnumerable<IParameterSet> GetParametersForGroup(string groupIdentifier)
        {
            return compositeSessions.SelectMany(s => s.GetParametersForGroup(groupIdentifier))
                .GroupBy(p => p.Identifier).Select(g => g.First()).ToList();
        }

        public bool IsPrimaryCompositeSessionAvailable()
        {
            return PrimaryCompositeSession != null;
        }

        public void SetEnabled(CompositeSessionKey compositeSessionKey, bool enabled)
        {
            if (compositeSessions.All(s => s.Key != compositeSessionKey))
            {
                throw new ArgumentException($"The set holds no session {compositeSessionKey}.", nameof(compositeSessionKey));
            }

            throw new NotSupportedException("Sessions are not loaded into sets yet (issue [D]), so none can be enabled.");
        }

        public PanningState PannerState()
        {
            return pannerState;
        }

        public event EventHandler PannerStateChanged;

        public event EventHandler CompositeSessionOrderChanged;

        public void PlayPanner()
        {
            pannerState = PanningState.Panning;
            PannerStateChanged?.Invoke(this, EventArgs.Empty);
        }

        public void PausePanner()
        {
            pannerState = PanningState.Paused;
            PannerStateChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
