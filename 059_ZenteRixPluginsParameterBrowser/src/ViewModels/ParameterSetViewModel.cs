/*
 * Wraps an IParameterSet, seeds its display settings from the set's first parameter, and records
 * which settable properties have been assigned since the last reset. The constructor runs
 * InitializeFrom and then ResetIsPropertyChanged, so the seeding is not counted as a change.
 * Sessions are built lazily by calling the provider delegate and keeping only the sessions whose
 * key matches one of the set's parameters.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;

using ZenteRix.Api;
using ZenteRix.Api.Core;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.ParameterBrowser.Interfaces;

namespace ZenteRix.Plugins.ParameterBrowser.ViewModels
{
    internal class ParameterSetViewModel : WrapperViewModel<IParameterSet>
    {
        public ParameterSetViewModel(IParameterSet parameterSet, Func<IEnumerable<ICompositeSessionControllerViewModel>> compositeSessionViewModelProvider)
            : base(parameterSet)
        {
            this.compositeSessionViewModelProvider = compositeSessionViewModelProvider;

            InitializeFrom(parameterSet);
            ResetIsPropertyChanged();
        }

        /// <summary>
        /// This becomes true once Sessions has been read or RebuildSessionViewModels has run.
        /// </summary>
        public bool AreParametersLoaded => sessions != null;

        public Color Color
        {
            get => color;
            set => SetProperty(ref color, value);
        }

        public string Description => Model.Description;

        public double? DisplayMaximum
        {
            get => displayMaximum;
            // The setter is private, so only InitializeFrom assigns it, and the assignment still
            // goes through the change tracking.
            private set => SetProperty(ref displayMaximum, value);
        }

        public double? DisplayMinimum
        {
            get => displayMinimum;
            set => SetProperty(ref displayMinimum, value);
        }

        public double? FilterFrequency
        {
            get => filterFrequency;
            set => SetProperty(ref filterFrequency, value);
        }

        public FilterType? FilterType
        {
            get => filterType;
            set => SetProperty(ref filterType, value);
        }

        public string FormatString
        {
            get => formatString;
            set => SetProperty(ref formatString, value);
        }

        /// <summary>
        /// This turns true as soon as any property name is recorded, even if the value is later set
        /// back. Only ResetIsPropertyChanged clears it.
        /// </summary>
        public bool IsChangedFromSessionDefault => !isPropertyChanged.IsEmpty;

        public IReadOnlyDictionary<string, bool> IsPropertyChanged => isPropertyChanged;

        public string Name => Model.Name;

        public IEnumerable<ICompositeSessionControllerViewModel> Sessions
        {
            get
            {
                if (sessions == null)
                {
                    // The first read builds the list, which also raises PropertyChanged for
                    // Sessions.
                    RebuildSessionViewModels();
                }

                return sessions;
            }
        }

        public string Units => Model.Units;

        public void InitializeFrom(IParameterSet parameterSet)
        {
            // Only the first parameter is used. An empty set leaves every field at its default,
            // with a null format string and display range.
            var parameter = parameterSet.Parameters.FirstOrDefault();

            if (parameter == null)
            {
                return;
            }

            Color = AtlasColor.Default.ToMediaColor();
            DisplayMaximum = parameter.Maximum;
            DisplayMinimum = parameter.Minimum;
            FormatString = parameter.FormatString;
            // Filtering starts switched off, with frequency 0 and type None.
            FilterFrequency = 0;
            FilterType = ZenteRix.Api.FilterType.None;
        }

        public void RebuildSessionViewModels()
        {
            // The provider is called again on every rebuild, and its result is copied into a list.
            var newSessions = compositeSessionViewModelProvider().ToList();

            var existingSessions = new List<ICompositeSessionControllerViewModel>();

            // Figure out which sessions are referenced by ourselves.
            foreach (var session in newSessions)
            {
                // Example: the provider yields sessions A, B and C, and the parameters have keys A
                // and C, so Sessions becomes A then C, in the provider's order.
                if (Model.Parameters.Any(p => p.CompositeSessionKey == session.Key))
                {
                    existingSessions.Add(session);
                }
            }

            this.sessions = existingSessions;

            // Let everybody know.
            OnPropertyChanged(nameof(Sessions));
        }

        public void ResetIsPropertyChanged()
        {
            isPropertyChanged.Clear();

            OnPropertyChanged(nameof(IsChangedFromSessionDefault));
            OnPropertyChanged(nameof(IsPropertyChanged));
        }

        // Any time we set a property, we need to update our "IsPropertyChanged" to reflect the trip.
        protected override bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string? propertyName = null)
        {
            // The name is recorded whatever the base returns, so assigning an equal value still
            // marks the property as changed.
            var retVal = base.SetProperty(ref storage, value, propertyName);

            if (!string.IsNullOrWhiteSpace(propertyName))
            {
                // TryAdd succeeds only the first time for each name, so notifications fire once
                // per property until the next reset. Setting Color twice raises one pair.
                if (isPropertyChanged.TryAdd(propertyName, true))
                {
                    OnPropertyChanged(nameof(IsChangedFromSessionDefault));
                    OnPropertyChanged(nameof(IsPropertyChanged));
                }
            }

            return retVal;
        }

        /// <summary>
        /// The delegate supplies all current sessions and is called on each rebuild.
        /// </summary>
        private readonly Func<IEnumerable<ICompositeSessionControllerViewModel>> compositeSessionViewModelProvider;

        // Tracking properties that have changed.
        private readonly ConcurrentDictionary<string, bool> isPropertyChanged = new ConcurrentDictionary<string, bool>();

        private Color color;
        private double? displayMaximum;
        private double? displayMinimum;
        private double? filterFrequency;
        private FilterType? filterType;
        private string? formatString;
        /// <summary>
        /// This stays null until the first build, and that null is what AreParametersLoaded tests.
        /// </summary>
        private IEnumerable<ICompositeSessionControllerViewModel>? sessions;
    }
}
