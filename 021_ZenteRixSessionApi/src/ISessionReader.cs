using System;
using System.Collections.Generic;

namespace ZenteRixSessionApi
{
    /// <summary>
    /// A session reader that reads an ATLAS session. 
    /// </summary>
    public interface ISessionReader : IDisposable
    {
        /// <summary>
        /// Laps of the session
        /// </summary>
        IEnumerable<Lap> Laps { get; }

        /// <summary>
        /// Channels of the session
        /// </summary>
        IReadOnlyDictionary<uint, Channel> Channels { get; }

        /// <summary>
        /// Conversions of the session
        /// </summary>
        IReadOnlyDictionary<string, Conversion> Conversions { get; }

        /// <summary>
        /// Parameters of the session
        /// </summary>
        IEnumerable<Parameter> Parameters { get; }

        /// <summary>
        /// Read-only access to parameters indexed by identifiers
        /// </summary>
        IReadOnlyDictionary<string, Parameter> ParametersByIdentifier { get; }

        /// <summary>
        /// Virtual parameters of the session
        /// </summary>
        IEnumerable<VirtualParameter> VirtualParameters { get; }

        /// <summary>
        /// Read-only access to virtual parameters indexed by identifiers
        /// </summary>
        IReadOnlyDictionary<string, VirtualParameter> VirtualParametersByIdentifier { get; }

        /// <summary>
        /// Metadata of the session
        /// </summary>
        IDictionary<string, string> SessionItems { get; }

        /// <summary>
        /// Tools for updating the details of the session
        /// </summary>
        ISessionDetail SessionDetail { get; set; }

        /// <summary>
        /// Start time of the session
        /// </summary>
        long StartTime { get; }

        /// <summary>
        /// End time of the session
        /// </summary>
        long EndTime { get; }

        /// <summary>
        /// Returns all data samples of a parameter within the given time range.<br></br>
        /// Data samples might be duplicated due to step-style of timeseries data (e.g., Gear)
        /// that are written multiple times in the session<br></br><br></br>
        /// NOTE: This method is intended for timeseries parameters only.
        /// </summary>
        /// <param name="identifier">Parameter identifier</param>
        /// <param name="startTime">Start time</param>
        /// <param name="endTime">End time</param>
        /// <returns>An array of <see cref="DataPoint"/></returns>
        /// <exception cref="System.ArgumentException">if parameter identifier unknown</exception>
        DataPoint[] GetSamples(string identifier, long startTime, long endTime);

        /// <summary>
        /// Returns all data samples of a parameter within the given time range.
        /// This method takes a channel identifier which allows retrieval of virtual parameters,
        /// which stacks multiple channels for a parameter to save memory and are slightly more 
        /// efficient to read than their time series form.<br></br>
        /// Data samples might be duplicated due to step-style of timeseries data (e.g., Gear)
        /// that are written multiple times in the session<br></br><br></br>
        /// NOTE: This method is intended for timeseries parameters only.
        /// </summary>
        /// <param name="identifier">Parameter identifier</param>
        /// <param name="channelId">Channel identifier</param>
        /// <param name="startTime">Start time</param>
        /// <param name="endTime">End time</param>
        /// <returns>An array of <see cref="DataPoint"/></returns>
        DataPoint[] GetSamples(string identifier, uint channelId, long startTime, long endTime);

        /// <summary>
        /// <para>Returns an array of the parameter's data values with the given frequency and linearly interpolates between samples
        /// where the data points fall between the original sample times. For example if a paramater was recorded once per second
        /// with the following values: 0s : 1, 1s : 5, 2s : 7, 3s : 15, 4s : 12, and data was requested from 1.2s to 3.8s with a frequency of 2Hz
        /// the interpolated values would be, 1.2s : 5.8, 1.7s : 6.7, 2.2s : 9.4, 2.7s : 12.1, 3.2s : 13.4, 3.7s : 14.5.</para>
        /// 
        /// <para>It is preferable to always call this method with a fixed frequency for timeseries parameters
        /// in order to comply with the assumption made in <c>GetSamples</c> and to always get data aligned to
        /// time if having mixed between laps, reference lap, skipped laps and non-lap data sections.</para>
        /// 
        /// <para>NOTE: This method is intended for timeseries parameters only.</para>
        /// </summary>
        /// <param name="identifier">Parameter identifier</param>
        /// <param name="startTime">Start time</param>
        /// <param name="endTime">End time</param>
        /// <param name="frequency">Frequency</param>
        /// <param name="interpolate">Whether to interpolate between samples if the requested frequency does not
        /// exactly coincide with the logged data</param>
        /// <returns>An array of <see cref="DataPoint"/></returns>
        /// <exception cref="System.ArgumentException">if there's no sample avaialble in the specified range or 
        /// the specified parameter is a scalar parameter</exception>
        DataPoint[] GetData(string identifier, long startTime, long endTime, Frequency frequency, bool interpolate = false);

        /// <summary>
        /// <para>Returns an array of the parameter's data values with the given frequency and linearly interpolates between samples
        /// where the data points fall between the original sample times. For example if a paramater was recorded once per second
        /// with the following values: 0s : 1, 1s : 5, 2s : 7, 3s : 15, 4s : 12, and data was requested from 1.2s to 3.8s with a frequency of 2Hz
        /// the interpolated values would be, 1.2s : 5.8, 1.7s : 6.7, 2.2s : 9.4, 2.7s : 12.1, 3.2s : 13.4, 3.7s : 14.5.</para>
        /// 
        /// <para>It is preferable to always call this method (with this channel identifier parameter) with a fixed frequency for timeseries parameters
        /// in order to comply with the assumption made in <c>GetSamples</c> and to always get data aligned to
        /// time if having mixed between laps, reference lap, skipped laps and non-lap data sections.</para>
        /// 
        /// <para>This method also takes a channel identifier which allows retrieval of virtual parameters,
        /// which stacks multiple channels for a parameter to save memory and are slightly more 
        /// efficient to read than their time series form.<br></br>
        /// Data samples might be duplicated due to step-style of timeseries data (e.g., Gear)
        /// that are written multiple times in the session</para>
        /// 
        /// <para>NOTE: This method is intended for timeseries parameters only.</para>
        /// </summary>
        /// <param name="identifier">Parameter identifier</param>
        /// <param name="channelId">Channel identifier</param>
        /// <param name="startTime">Start time</param>
        /// <param name="endTime">End time</param>
        /// <param name="frequency">Frequency</param>
        /// <param name="interpolate">Whether to interpolate between samples if the requested frequency does not
        /// exactly coincide with the logged data</param>
        /// <returns>An array of <see cref="DataPoint"/></returns>
        /// <exception cref="System.ArgumentException">if there's no sample avaialble or the specified parameter is a scalar 
        /// parameter</exception>
        DataPoint[] GetData(string identifier, uint channelId, long startTime, long endTime, Frequency frequency, bool interpolate = false);

        /// <summary>
        /// A more efficient way to request all data samples if one wants to query one sample at a time.
        /// e.g., For-ed over ten thousand samples. This method serves as a 3-in-1 version of <see cref="GetSamples(string,long,long)"/>
        /// </summary>
        /// <remarks>
        /// >NOTES
        /// Compose instead of overloading since overloading will caused a reopening of this reader instance 
        /// to clear the performance overhead if this method is first called and then overloaded method is called, 
        /// and vice versa.
        /// </remarks>
        /// <param name="identifier">Parameter identifier</param>
        /// <param name="startTime">Start time</param>
        /// <param name="endTime">End time</param>
        /// <param name="values">Values of each sample</param>
        /// <param name="statuses">Status of each sample</param>
        /// <param name="timestamps">Timestamps of each sample</param>
        void GetSamples(string identifier, long startTime, long endTime, out double[] values, out ushort[] statuses, out long[] timestamps);

        /// <summary>
        /// A more efficient way to request all data samples of a parameter if one wants to query one sample at a time.
        /// e.g., For-ed over ten thousand samples. This method serves as a 3-in-1 version of <see cref="GetSamples(string,uint,long,long)"/>
        /// </summary>
        /// <remarks>
        /// NOTES
        /// 
        /// Compose instead of overloading since overloading will caused a reopening of this reader instance 
        /// to clear the performance overhead if this method is first called and then overloaded method is called, 
        /// and vice versa. <para/>
        /// This method also takes a channel identifier which allows retrieval of virtual parameters,
        /// which stacks multiple channels for a parameter to save memory and are slightly more 
        /// efficient to read than their time series form.<br/>
        /// Data samples might be duplicated due to step-style of timeseries data (e.g., Gear)
        /// that are written multiple times in the session
        /// </remarks>
        /// <param name="identifier">Parameter identifier</param>
        /// <param name="channelId">Channel identifier</param>
        /// <param name="startTime">Start time</param>
        /// <param name="endTime">End time</param>
        /// <param name="values">Values of each sample</param>
        /// <param name="statuses">Status of each sample</param>
        /// <param name="timestamps">Timestamps of each sample</param>
        void GetSamples(string identifier, uint channelId, long startTime, long endTime, out double[] values, out ushort[] statuses, out long[] timestamps);

        /// <summary>
        /// A more efficient way to request interpolated data with given frequency if one wants to query one sample at a time.
        /// e.g., For-ed over ten thousand samples. This method serves as a 3-in-1 version of <see cref="GetData(string,long,long,Frequency,bool)"/>
        /// </summary>
        /// <remarks>
        /// >NOTES 
        /// 
        /// Compose instead of overloading since overloading will caused a reopening of this reader instance 
        /// to clear the performance overhead if this method is first called and then overloaded method is called, 
        /// and vice versa.<para/>
        /// It is preferable to always call this method with a fixed frequency for timeseries parameters
        /// in order to comply with the assumption made in <c>GetSamples</c> and to always get data aligned to
        /// time if having mixed between laps, reference lap, skipped laps and non-lap data sections.<para/>
        /// Please refer to <see cref="GetData(string,long,long,Frequency,bool)"/> for more details.
        /// </remarks>
        /// <param name="identifier">Parameter identifier</param>
        /// <param name="startTime">Start time</param>
        /// <param name="endTime">End time</param>
        /// <param name="frequency">Frequency</param>
        /// <param name="values">Values of each sample</param>
        /// <param name="statuses">Status of each sample</param>
        /// <param name="timestamps">Timestamps of each sample</param>
        /// <param name="interpolate">Whether to interpolate between samples if the requested frequency does not
        /// exactly coincide with the logged data</param>
        void GetData(string identifier, long startTime, long endTime, Frequency frequency, out double[] values, out ushort[] statuses, out long[] timestamps, bool interpolate = false);

        /// <summary>
        /// A more efficient way to request interpolated data with given frequency if one wants to query one sample at a time.
        /// e.g., For-ed over ten thousand samples. This method serves as a 3-in-1 version of <see cref="GetData(string,long,long,Frequency,bool)"/>
        /// 
        /// </summary>
        /// <remarks>
        /// NOTES
        /// 
        /// Compose instead of overloading since overloading will caused a reopening of this reader instance 
        /// to clear the performance overhead if this method is first called and then overloaded method is called, 
        /// and vice versa. <para/>
        /// It is preferable to always call this method (with this channel identifier parameter) 
        /// with a fixed frequency for timeseries parameters in order to comply with the assumption made in 
        /// <c>GetSamples</c> and to always get data aligned to time if having mixed between laps, reference 
        /// lap, skipped laps and non-lap data sections.<para/>
        /// This method also takes a channel identifier which allows retrieval of virtual parameters,
        /// which stacks multiple channels for a parameter to save memory and are slightly more 
        /// efficient to read than their time series form.<br/>
        /// Data samples might be duplicated due to step-style of timeseries data (e.g., Gear)
        /// that are written multiple times in the session.<para/>
        /// Please refer to <see cref="GetData(string,uint,long,long,Frequency,bool)"/> for more details.
        /// </remarks>
        /// <param name="identifier">Parameter identifier</param>
        /// <param name="channelId">Channel identifier</param>
        /// <param name="startTime">Start time</param>
        /// <param name="endTime">End time</param>
        /// <param name="frequency">Frequency</param>
        /// <param name="values">Values of each sample</param>
        /// <param name="statuses">Status of each sample</param>
        /// <param name="timestamps">Timestamps of each sample</param>
        /// <param name="interpolate">Whether to interpolate between samples if the requested frequency does not
        /// exactly coincide with the logged data</param>
        void GetData(string identifier, uint channelId, long startTime, long endTime, Frequency frequency, out double[] values, out ushort[] statuses, out long[] timestamps, bool interpolate = false);

        /// <summary>
        /// Close the session
        /// </summary>
        void CloseSession();
    }
}
