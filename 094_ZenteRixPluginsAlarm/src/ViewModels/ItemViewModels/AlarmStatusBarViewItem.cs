/*
 * Wraps one AlarmSummaryViewItem for a status bar. Its equality and hash code come entirely from
 * the wrapped item, so two wrappers around equal summaries count as the same entry.
 */
using System;
using ZenteRix.Api.Core.Presentation;

namespace ZenteRix.Plugins.Alarm.ViewModels.ItemViewModels
{
    internal  sealed class AlarmStatusBarViewItem : IEquatable<AlarmStatusBarViewItem>
    {
        public AlarmStatusBarViewItem([NotNull] AlarmSummaryViewItem alarmSummaryViewItem)
        {
            if (alarmSummaryViewItem == null)
                throw new ArgumentNullException(nameof(alarmSummaryViewItem));

            AlarmSummaryViewItem = alarmSummaryViewItem;
        }

        public AlarmSummaryViewItem AlarmSummaryViewItem { get; }

        public bool Equals(AlarmStatusBarViewItem other)
        {
            if (other == null)
                return false;
            // A wrapper always equals itself. Any other wrapper is compared by its wrapped
            // summary's Equals.
            if (ReferenceEquals(this, other))
                return true;
            return Equals(AlarmSummaryViewItem, other.AlarmSummaryViewItem);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != GetType())
                return false;
            return Equals((AlarmStatusBarViewItem) obj);
        }

        /// <summary>
        /// Uses the wrapped summary's hash, which keeps this type consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return AlarmSummaryViewItem?.GetHashCode() ?? 0;
            }
        }
    }
}
