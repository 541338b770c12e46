/*
 * Sink for output samples in which each Write pairs a long timestamp with one value. It has
 * overloads for eight numeric types, and the sink itself is disposable.
 */
using System;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    public interface IOutputData : IDisposable
    {
        void Write(long timestamp, sbyte value);
        void Write(long timestamp, byte value);
        void Write(long timestamp, float value);
        void Write(long timestamp, int value);
        void Write(long timestamp, uint value);
        void Write(long timestamp, short value);
        void Write(long timestamp, ushort value);
        void Write(long timestamp, double value);
    }
}
