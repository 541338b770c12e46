using System;

namespace ZenteRixSessionApi
{
    /// <summary>
    /// <para>The possible data status values of samples in sessions:</para>
    /// <para>The recommended ATLAS convention for adding multiple status values is
    /// to use a bitwise OR of the status values in logged data.</para>
    /// 
    /// <para>Data should never be marked with both <code>INVALID</code> 
    /// and at least one of <code>VALID</code>, <code>DEFAULT</code> or <code>CONSTANT</code>.</para>
    /// <br></br>
    /// <para>Data should never be marked with both <code>VALID</code> and <code>INVALID</code></para>
    /// <br></br>
    /// <para>If multiple data statuses are present <code>DEFAULT</code> has priority over all 
    /// <code>VALID</code> statuses but not over the <code>INVALID</code> status.</para>
    /// <br></br>
    /// <para><h2>Note</h2> 
    /// Data statuses 0x0400 through 0x8000 are unused. User-defined data status values 
    /// should start at 0x10000.</para>
    /// 
    /// </summary>
    /// 
    [Flags]
  
    public enum DataStatus : int
    {
        /// <summary>
        /// <para>Invalid data sample. Corresponding value will be NaN</para>
        /// 
        /// <para>NOTE: INVALID status has priority over all VALID statuses</para>
        /// </summary>
        Invalid = 0x00,

        /// <summary>
        /// The data sample is classed as valid
        /// </summary>
        Valid = 0x01,

        /// <summary>
        /// DEFAULT data values are inserted by MoTeC logging devices when, after an unplanned reset, the data recorder has not yet seen a valid data value
        /// This status will occasionally be seen at the start of a session log.<br></br>
        /// NOTE: DEFAULT status has priority over all VALID statuses.
        /// </summary>
        Default = 0x02,

        /// <summary>
        /// OutOfRange data values are inserted by MoTeC logging devices when, the sampled value is outside the defined range
        /// </summary>
        OutOfRange = 0x04,

        /// <summary>
        /// BeforeStart data statuses are inserted by MoTeC software when reading or 
        /// exporting data from sessions that use data statuses. Data samples that start at a later time than the requested start time 
        /// have a BEFORESTART status inserted for the data sample at the requested start time.
        /// Such data samples will also have INVALID status added for compatibility with older versions of ATLAS-style readers.
        /// </summary>
        BeforeStart = 0x08,

        /// <summary>
        /// <para>
        /// AfterEnd data statuses are inserted by MoTeC software when reading or exporting data from sessions that use data statuses. 
        /// Data samples that end at an earlier time than the requested end time have an AFTEREND status inserted for the data sample at the requested end time.
        /// Such data samples will also have INVALID status added for compatibility with older versions of ATLAS-style readers.
        /// </para>
        /// <para>
        /// NOTE: INVALID status has priority over all VALID statuses.
        /// </para>
        /// </summary>
        AfterEnd = 0x10,

        /// <summary>
        /// <para>
        /// Missing data samples are not a normal occurrence but are logged by MoTeC logging devices.  
        /// These records are inserted by the MoTeC software when it detects (usually in the analysis phase) that there are discontinuities in the data samples.
        /// </para>
        /// 
        /// <para>The MoTeC logging software will not attempt to display graphs or calculate statistics for channels with too many missing samples in a lap.</para>
        /// </summary>
        Missing = 0x20,

        /// <summary>
        /// PageFault data statuses indicate that the data was obtained from memory that is normally paged out of RAM to disk. 
        /// Data recorders such as PDL3 or ADL3 may have small delays at page faults, 
        /// which MoTeC software records to preserve the time base within the log.
        /// <para>
        /// NOTE: INVALID status has priority over all VALID statuses.
        /// </para>
        /// </summary>
        PageFault = 0x40,

        /// <summary>
        /// Pending data statuses indicate that the data was obtained from a queue that is currently executing.
        /// This occurs when processing lag inhibits the main task execution.
        /// <para>
        /// NOTE: INVALID status has priority over all VALID statuses.
        /// </para>
        /// </summary>
        Pending = 0x80,

        /// <summary>
        /// <para>
        /// This data status indicates that all data in the data period is constant and the value is likely to be a default value.
        /// </para>
        /// 
        /// <para>
        /// NOTE: INVALID status has priority over all VALID statuses.
        /// </para>
        /// </summary>
        Constant = 0x100,

        /// <summary>
        /// This data status indicates that the data is missing.
        /// Such data samples will also have in addition INVALID status added for compatibility with older versions of ATLAS-style readers.
        /// </summary>
        BetweenSessions = 0x200
    }
}
