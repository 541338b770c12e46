/*
 * Describes a disposable, clearable slot of storage and the kinds of slot it can hold.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    internal interface ISlotReference : IDisposable
    {
        int SlotSize { get; }
        SlotType SlotType { get; }
        int ActualSize { get; }
        void Clear();
    }

    /// <summary>
    /// Every member has an explicit value, so numbers already stored or compared keep their meaning
    /// if members move.
    /// </summary>
    internal enum SlotType
    {
        ByteArray = 0,
        RowDataArray = 1,
        SynchroDataArray = 2,
        EventArray = 3,
        Scalar = 4,
        CanDataArray = 5
    }
}
