/*
 * Wraps a natively allocated AtlasSessionApiIntrop object in a disposable managed class and passes
 * session-building calls to Module functions, most of which take the native pointer. The
 * constructor allocates and initializes the 8-byte native object. Dispose runs its teardown, frees
 * it and nulls the field. ChannelInfo holds per-channel settings that AddChannels passes on as a
 * list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ZalviTo
{
    public class ChannelInfo
    {
        public uint channelId;
        
        public string paramId;

        public int dataType;

        public long interval;

        public int dataSource;
    }
    
    public class AtlasSessionApiIntropManaged : IDisposable
    {
        /// <summary>
        /// Owns the 8-byte native object; set to null once that memory has been freed.
        /// </summary>
        private unsafe AtlasSessionApiIntrop* m_pAtlasSessionApiIntrop;
        
        public unsafe AtlasSessionApiIntropManaged()
        {
            AtlasSessionApiIntrop* ptr = (AtlasSessionApiIntrop*)Module.@new(8uL);
            // Set to true once the pointer has been stored in the field, or once there is nothing
            // to free, so the finally block deletes the allocation only when the native
            // constructor call throws.
            bool flag = false;
            try
            {
                AtlasSessionApiIntrop* ptr2 = ptr;
                if (ptr2 != null)
                {
                    *(long*)ptr2 = 0L;
                    // Runs the native constructor on memory whose first 8 bytes were just zeroed;
                    // if it throws, flag stays false and finally deletes the block.
                    Module.AtlasSessionApiInteropManaged__ctor(ptr2);
                    AtlasSessionApiIntrop* result = ptr;
                    flag = true;
                    m_pAtlasSessionApiIntrop = result;
                    return;
                }
                // The allocation gave null, so the field stays null and nothing needs freeing.
                flag = true;
                m_pAtlasSessionApiIntrop = null;
            }
            finally
            {
                if (!flag)
                {
                    Module.delete((void*)ptr, 8uL);
                }
            }
        }

        /// <summary>
        /// The null check and the clearing of the field at the end make a second call do nothing.
        /// </summary>
        private unsafe void _Dtor()
        {
            AtlasSessionApiIntrop* ptr = m_pAtlasSessionApiIntrop;
            if (ptr != null)
            {
                Module.AtlasSessionApiInteropManaged__dtor(true);
                *(long*)ptr = 0L;
                Module.delete((void*)ptr, 8uL);
                m_pAtlasSessionApiIntrop = null;
            }
        }

        /// <summary>
        /// The bool result is marshalled as a single byte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool CreateSession(string sessionPath)
        {
            return Module.CreateSession(m_pAtlasSessionApiIntrop, sessionPath);
        }

        public unsafe void AddSessionDetails(IReadOnlyList<string> names, IReadOnlyList<string> values)
        {
            Module.AddSessionDetails(m_pAtlasSessionApiIntrop, names, values);
        }

        public unsafe void AddLap(long timestamp, int lapNumber, byte lapTrigger)
        {
            Module.AddLap(Module.lapTriggerOffset, *(long*)m_pAtlasSessionApiIntrop, timestamp, (ushort)lapNumber, lapTrigger);
        }

        public unsafe void AddGroup(string identifier, string description, IReadOnlyList<string> subGroups)
        {
            Module.AddGroup(m_pAtlasSessionApiIntrop, identifier, description, subGroups);
        }

        public unsafe void AddRationalConversion(string identifier, string unit, string format, double[] coefficients)
        {
            Module.AddRationalConversion(m_pAtlasSessionApiIntrop, identifier, unit, format, coefficients);
        }

        public unsafe void AddTextConversion(string identifier, string unit, string format, int valueCount, double[] tableValues, string[] valueTable, string defaultValue)
        {
            Module.AddTextConversion(m_pAtlasSessionApiIntrop, identifier, unit, format, valueCount, tableValues, valueTable, defaultValue);
        }

        public unsafe void AddChannels(List<ChannelInfo> channels)
        {
            Module.AddChannels(m_pAtlasSessionApiIntrop, channels);
        }

        /// <summary>
        /// dataType is cast directly to tagDATA_TYPE, and subGroups moves to the last position in
        /// the native call.
        /// </summary>
        public unsafe void AddParameter(string identifier, string conversionId, string name, string description, string format, IReadOnlyList<string> subGroups, int dataType, double physicalRangeLower, double physicalRangeUpper, double warningRangeLower, double warningRangeUpper, uint dataMask, uint errorMask)
        {
            Module.AddParameter(m_pAtlasSessionApiIntrop, identifier, conversionId, name, description, format, (tagDATA_TYPE)dataType, physicalRangeLower, physicalRangeUpper, warningRangeLower, warningRangeUpper, dataMask, errorMask, subGroups);
        }

        /// <summary>
        /// dataLength is passed alongside data rather than taken from data.Length.
        /// </summary>
        public unsafe void AddChannelData(uint channelId, long timestamp, int sampleCount, byte[] data, int dataLength)
        {
            Module.AddChannelData(m_pAtlasSessionApiIntrop, channelId, timestamp, sampleCount, data, dataLength);
        }

        /// <summary>
        /// Native memory is freed only when disposing is true.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                _Dtor();
            }
        }

        /// <summary>
        /// Frees the native object, then suppresses finalization; KeepAlive keeps this instance
        /// reachable until the teardown has finished.
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
