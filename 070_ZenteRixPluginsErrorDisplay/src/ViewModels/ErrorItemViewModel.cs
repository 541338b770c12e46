/*
 * Wraps one error for display and works out whether it is forthcoming, current or logged at the
 * moment the playhead points to. Its time series is kept newest-first, so the status lookup is a
 * single forward scan that stops at the latest entry at or before the current time. Status is
 * recomputed whenever the current time or the time series changes. Changes are reported through
 * cached event args. Matches supports case-insensitive text filtering.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Data.Errors;
using ZenteRix.Plugins.ErrorDisplay.Models;
using SELNEVO.Core;

namespace ZenteRix.Plugins.ErrorDisplay.ViewModels
{
    internal sealed class ErrorItemViewModel : BindableBase
    {
        /// <summary>
        /// The event args are built once and reused, so raising a change notification does not
        /// allocate each time.
        /// </summary>
        private static readonly PropertyChangedEventArgs IsSelectedPropertyChangedEventArgs
            = new PropertyChangedEventArgs(nameof(IsSelected));
        private static readonly PropertyChangedEventArgs StatusPropertyChangedEventArgs
            = new PropertyChangedEventArgs(nameof(Status));
        private static readonly PropertyChangedEventArgs CurrentTimePropertyChangedEventArgs
            = new PropertyChangedEventArgs(nameof(CurrentTime));
        private static readonly PropertyChangedEventArgs TimePropertyChangedEventArgs
            = new PropertyChangedEventArgs(nameof(FirstTimestamp));

        private CurrentLapTime currentTimestamp;
        private ErrorTimeSeriesItem[] errorTimeSeries;
        private long firstTimestamp;
        private bool isSelected;
        private DisplayErrorStatus state;

        /// <summary>
        /// CurrentTime is assigned last, so its setter recomputes Status against the lap time that
        /// was passed in.
        /// </summary>
        public ErrorItemViewModel(CompositeSessionKey sessionKey, CurrentLapTime currentTime, string name, string description, string groupName, long firstTimestamp, IEnumerable<ErrorTimeSeriesItem> errorTimeSeries)
        {
            FirstTimestamp = firstTimestamp;
            UpdateTimeSeries(firstTimestamp, errorTimeSeries);
            SessionKey = sessionKey;
            Name = name;
            Description = description;
            GroupName = groupName;
            CurrentTime = currentTime;
        }

        public CurrentLapTime CurrentTime
        {
            get => currentTimestamp;
            set
            {
                // Status is derived before the change notification goes out, so listeners see a
                // consistent status. This setter raises its notification even when the value has
                // not changed.
                currentTimestamp = value;
                Status = CalculateErrorStatus();
                OnPropertyChanged(CurrentTimePropertyChangedEventArgs);
            }
        }

        public string Description { get; }

        /// <summary>
        /// A null lap End counts as long.MaxValue, so an open lap has no upper bound. This check
        /// tests the error's first timestamp, while the next property tests the current position.
        /// </summary>
        public bool ErrorIsForthcomingAndTimeIsWithinLap =>
            Status == DisplayErrorStatus.Forthcoming && FirstTimestamp >= CurrentTime.Start && FirstTimestamp <= CurrentTime.End.GetValueOrDefault(long.MaxValue);

        public bool ErrorIsLoggedAndCurrentTimeIsWithinLap =>
            Status == DisplayErrorStatus.Logged && CurrentTime.Current >= CurrentTime.Start && CurrentTime.Current <= CurrentTime.End.GetValueOrDefault(long.MaxValue);

        public long FirstTimestamp
        {
            get => firstTimestamp;
            private set
            {
                if (firstTimestamp != value)
                {
                    firstTimestamp = value;
                    OnPropertyChanged(TimePropertyChangedEventArgs);
                }
            }
        }

        public string GroupName { get; }

        /// <summary>
        /// This property raises no change notification.
        /// </summary>
        public bool IsMasked { get; set; }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (IsSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged(IsSelectedPropertyChangedEventArgs);
                }
            }
        }

        public string Name { get; }

        public CompositeSessionKey SessionKey { get; }

        public DisplayErrorStatus Status
        {
            get => state;
            set
            {
                if (state != value)
                {
                    state = value;
                    OnPropertyChanged(StatusPropertyChangedEventArgs);
                }
            }
        }

        public bool Matches(string text)
        {
            // An empty or whitespace-only filter matches every item.
            if (string.IsNullOrWhiteSpace(text))
            {
                return true;
            }

            return IsMatch(Name) ||
                   IsMatch(Description) ||
                   IsMatch(Status.ToString());

            bool IsMatch(string source)
            {
                return Contains(source, text);
            }
        }

        public void UpdateTimeSeries(long firstTime, IEnumerable<ErrorTimeSeriesItem> timeSeriesItems)
        {
            FirstTimestamp = firstTime;
            // The items are sorted descending by Time, which lets CalculateErrorStatus take the
            // first item at or before the current time as the most recent one.
            errorTimeSeries = timeSeriesItems.OrderByDescending(item => item.Time).ToArray();
            Status = CalculateErrorStatus();
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private DisplayErrorStatus CalculateErrorStatus()
        {
            // For example, with times 10, 20 and 30 and Current at 25, the scan skips 30 and picks
            // 20. With Current at 5 nothing qualifies, so the result is Forthcoming.
            var result = errorTimeSeries.FirstOrDefault(item => item.Time <= CurrentTime.Current);
            if (result == null)
            {
                return DisplayErrorStatus.Forthcoming;
            }

            var statusFlags = result.Status;
            // ErrorCurrent takes precedence over ErrorLogged when both flags are set. If neither
            // flag is set, the result falls back to Forthcoming.
            if (statusFlags.HasFlag(ErrorStatus.ErrorCurrent))
            {
                return DisplayErrorStatus.Current;
            }
            return statusFlags.HasFlag(ErrorStatus.ErrorLogged) ? DisplayErrorStatus.Logged : DisplayErrorStatus.Forthcoming;
        }

        private static bool Contains(string source, string text)
        {
            // The comparison uses the current culture's rules and ignores case.
            return System.Globalization.CultureInfo.CurrentCulture.CompareInfo.IndexOf(source, text, System.Globalization.CompareOptions.IgnoreCase) >= 0;
        }
    }
}
