/*
 * Pairs a timestamp with an ErrorStatus, both fixed at construction. Items are compared by value,
 * so two items with the same time and status count as equal.
 */
using ZenteRix.Api.Data.Errors;
using System;
using System.Diagnostics.CodeAnalysis;

namespace ZenteRix.Plugins.ErrorDisplay.Models
{
    public sealed class ErrorTimeSeriesItem : IEquatable<ErrorTimeSeriesItem>
    {
        public ErrorTimeSeriesItem(long time, ErrorStatus status)
        {
            this.Time = time;
            this.Status = status;
        }

        #region Public Properties

        public ErrorStatus Status { get; private set; }

        public long Time { get; private set; }

        #endregion

        #region IEquatable<ErrorTimeSeriesItem> Members

        public bool Equals(ErrorTimeSeriesItem other)
        {
            return other != null
                && this.Time.Equals(other.Time)
                && this.Status.Equals(other.Status);
        }

        #endregion

        public override bool Equals(object obj)
        {
            // Comparing runtime types rejects objects of any other type before the cast, so the
            // cast cannot throw.
            return obj != null && obj.GetType() == this.GetType() && this.Equals((ErrorTimeSeriesItem)obj);
        }

        public override int GetHashCode()
        {
            // The XOR of the two field hashes covers the same fields Equals compares, so equal
            // items hash alike.
            return this.Time.GetHashCode() ^ this.Status.GetHashCode();
        }
    }
}
