using System;
using System.Collections.Generic;
using System.Linq;
using MATLoadSessionFileInterop;

namespace ZenteRixSessionApi
{
    /// <summary>
    /// FileSessionReader class to read the session file from specified file path. 
    /// </summary>
    public class FileSessionReader : BaseSessionReader
    {
        /// <summary>
        /// Native loader that owns the open session. It is closed once, through Dispose.
        /// </summary>
        private readonly LoadSessionFileInterop loadSessionFile;
        private bool isDisposed;

        /// <summary>
        /// Constructor to create instance of FileSessionReader.
        /// </summary>
        /// <param name="filePath">filePath of the session file</param>
        /// <exception cref="System.IO.FileLoadException">If session file could not be loaded from the specified file path.</exception>
        public FileSessionReader(string filePath)
        {
            loadSessionFile = new LoadSessionFileInterop();
            loadSessionFile.LogMessages(false);
            // Passing false for the second argument matches the two-argument constructor called
            // with loadLatestAssociatedSessionFiles = false.
            ISessionObject sessionObject = loadSessionFile.LoadSessionWithLatestAssociatedFiles(filePath, false, false);
            if (sessionObject == null)
            {
                throw (new System.IO.FileLoadException("Unable to load session.",filePath));
            }

            // SessionDetail is built from the loader only after the load has succeeded. It reads
            // the session that the loader now holds.
            SessionDetail = new SessionDetail(loadSessionFile);
            AddSessionData(sessionObject);
        }

        /// <summary>
        /// Another Constructor of FileSessionReader to automatically add associate file names from directory of main session if
        /// parameter loadLatestAssociatedSessionFiles is true;
        /// </summary>
        /// <param name="filePath">Main session file path</param>
        /// <param name="loadLatestAssociatedSessionFiles">boolean to load associated file or not</param>
        public FileSessionReader(string filePath, bool loadLatestAssociatedSessionFiles)
        {
            loadSessionFile = new LoadSessionFileInterop();
            loadSessionFile.LogMessages(false);
            ISessionObject sessionObject = loadSessionFile.LoadSessionWithLatestAssociatedFiles(filePath, loadLatestAssociatedSessionFiles, false);
            if (sessionObject == null)
            {
                throw (new System.IO.FileLoadException("Unable to load session.",filePath));
            }
            SessionDetail = new SessionDetail(loadSessionFile);
            AddSessionData(sessionObject);
        }

        /// <summary>
        /// Another Constructor to create instance of FileSessionReader.
        /// </summary>
        /// <param name="filePath">filePath of the session file</param>
        /// <param name="associatedFileNames">array of associated file paths</param>
        /// <exception cref="System.ArgumentNullException">If associated file array is null.</exception>
        /// <exception cref="System.ArgumentException">If associated file array is empty.</exception>
        /// <exception cref="System.IO.FileLoadException">If session file could not be loaded from the specified file path.</exception>
        public FileSessionReader(string filePath, string[] associatedFileNames)
        {
            if (associatedFileNames == null)
            {
                throw (new ArgumentNullException("associatedFileNames", "Associated file array is null. Please use overloaded constructor."));
            }
            if (associatedFileNames.Length == 0)
            {
                throw (new ArgumentException("Associated file array is empty. Please use overloaded constructor.", "associatedFileNames"));
            }

            loadSessionFile = new LoadSessionFileInterop();
            loadSessionFile.LogMessages(false);
            ISessionObject sessionObject = loadSessionFile.LoadSessionFile(filePath, associatedFileNames, false);
            if (sessionObject == null)
            {
                throw (new System.IO.FileLoadException("Unable to load session.",filePath));
            }

            SessionDetail = new SessionDetail(loadSessionFile);
            AddSessionData(sessionObject);
        }

        /// <summary>
        /// Method to fetch all session data into session reader.
        /// </summary>
        /// <param name="sessionObject">Native session object</param>
        private void AddSessionData(ISessionObject sessionObject)
        {
            // first add session start and end time
            StartTime = sessionObject.StartTime;
            EndTime = sessionObject.EndTime;

            // next add all the session details
            foreach (MATLoadSessionFileInterop.SessionDetail sessionDetail in sessionObject.SessionDetails)
            {
                AddSessionDetail(sessionDetail.sessionDetailName, sessionDetail.sessionDetailValue);
            }

            // add all laps
            foreach (SessionLap sessionLap in sessionObject.SessionLaps)
            {
                // The native trigger source is cast straight to LapType, so the numeric values of
                // the two enums must line up.
                AddLap(new Lap(sessionLap.lapNumber, (LapType)sessionLap.lapTriggerSource, sessionLap.lapStartTime, sessionLap.lapEndTime));
            }

            // Most important step is to create appropriate association among Conversions, Channels and Parameters.
            // So instead of using individual channel and parameter fetch functions from native session we are 
            // using GetConfiguration() that groups all the relevant data together so we can easily create association 
            // with managed objects.
            ISessionInformation configuration = loadSessionFile.GetConfiguration(true);

            // add all channels
            foreach (var pair in configuration.Channels)
            {
                foreach (var channel in pair.Value)
                {
                    MappedDataType mappedDataType = channel.paramDataType;
                    // The conversion goes by name, so every native data type name must also exist
                    // in DataType. An unknown name makes Enum.Parse throw, which aborts the
                    // constructor.
                    DataType dataType = (DataType)System.Enum.Parse(typeof(DataType), mappedDataType.ToString());
                    AddChannel(new Channel(channel.channelId, channel.sInterval, channel.paramDataSource, dataType));
                }
            }

            // Add all conversions

            // add Rational Conversions
            foreach (var rationalConversion in configuration.RationalConversions.SelectMany(conversions => conversions.Value))
            {
                // The conversion lists of all groups are flattened into one sequence before they
                // are added.
                AddRationalConversion(new RationalConversion(rationalConversion.rationalConversionName, rationalConversion.rationalConversionUnits, rationalConversion.rationalConversionFormat,
                    new RationalCoefficients(rationalConversion.rationalConversionCoeff1, rationalConversion.rationalConversionCoeff2, rationalConversion.rationalConversionCoeff3,
                                             rationalConversion.rationalConversionCoeff4, rationalConversion.rationalConversionCoeff5, rationalConversion.rationalConversionCoeff6)));
            }

            // add Text Conversions
            if (configuration.TextConversions != null)
            {
                foreach (var textConversion in configuration.TextConversions.SelectMany(conversions => conversions.Value))
                {
                    Dictionary<double, string> lookupTable = new Dictionary<double, string>();
                    // create lookup table
                    for (int j = 0; j < textConversion.textConversionValueCount; j++)
                    {
                        // When a raw value repeats, the first string is kept and later ones are
                        // ignored. Dictionary.Add would otherwise throw on the duplicate key.
                        if (!lookupTable.ContainsKey(textConversion.textConversionValues[j]))
                        {
                            lookupTable.Add(textConversion.textConversionValues[j], textConversion.textConversionValuesString[j]);
                        }
                    }

                    AddTextConversion(new TextConversion(textConversion.textConversionName, textConversion.textConversionUnits, textConversion.textConversionFormat, lookupTable, textConversion.textConversionDefaultValue));
                }
            }

            // add Table Conversions
            if (configuration.TableConversions != null)
            {
                foreach (var tableConversion in configuration.TableConversions.SelectMany(conversions => conversions.Value))
                {
                    AddTableConversion(new TableConversion(tableConversion.tableConversionName, tableConversion.tableConversionUnits, tableConversion.tableConversionFormat, tableConversion.tableConversionRawValues,
                        tableConversion.tableConversionCalibratedValues, tableConversion.tableConversionInterpolated));
                }
            }

            // add Formula Conversions
            if (configuration.FormulaConversions != null)
            {
                foreach (var formulaConversion in configuration.FormulaConversions.SelectMany(conversions => conversions.Value))
                {
                    AddFormulaConversion(new FormulaConversion(formulaConversion.formulaConversionName, formulaConversion.formulaConversionUnits, formulaConversion.formulaConversionFormat, formulaConversion.formulaConversion));
                }
            }

            // Add Virtual Parameter
            if (configuration.VirtualParameters != null)
            {
                // Virtual parameters are added before ordinary parameters and are not linked to
                // channels here.
                foreach (var vParam in configuration.VirtualParameters)
                {
                    AddVirtualParameter(new VirtualParameter(vParam.vParamIdentifier, vParam.vParamName, vParam.vParamDescription, vParam.vParamFormatOverride, vParam.vParamFormula, 
                        vParam.vParamConversionIdentifier, vParam.vParamGroupIdentifiers, new Range(vParam.vParamMinimumValue, vParam.vParamMaximumValue), 
                        new Range(vParam.vParamWarningMinimumValue, vParam.vParamWarningMaximumValue), vParam.vParamValueOffset));
                }
            }

            // Add all parameters
            foreach (var parameterTags in configuration.Parameters.SelectMany(parameters => parameters.Value))
            {
                // parameter can not exist if conversion does not exist. application has to make sure that all the conversions are loaded first 
                Conversion conversion;
                // This lookup depends on every conversion having been added above. A parameter
                // whose conversion identifier is unknown is skipped without any trace message.
                if (Conversions.TryGetValue(parameterTags.paramConversionIdentifier, out conversion))
                {
                    List<Channel> channels = new List<Channel>();

                    foreach (MATLoadSessionFileInterop.Channel paramChannel in parameterTags.paramChannels)
                    {
                        // Channel can not exist if shared channel dictonary does not exist. Application should make sure that all the channels are loaded first.
                        Channel channel;
                        // Channel ids that were not loaded above are dropped from the parameter's
                        // channel list.
                        if (Channels.TryGetValue(paramChannel.channelId, out channel))
                        {
                            if (channel != null)
                                channels.Add(channel);
                        }
                    }

                    // A parameter is kept only if at least one of its channels resolved. Otherwise
                    // only a trace line is written.
                    if (channels.Count > 0)
                    {
                        ParameterOperations operations = new ParameterOperations(parameterTags.paramDataBitMask, parameterTags.paramErrorBitMask, Convert.ToInt32(parameterTags.paramBitOperation), parameterTags.paramValueOffset);
                        AddParameter(new Parameter(parameterTags.paramApplicationGroupName, parameterTags.paramIdentifier, parameterTags.paramName, parameterTags.paramDescription, parameterTags.paramGroupIdentifiers, (ByteOrder)parameterTags.paramByteOrder, new Range(parameterTags.paramMinimumValue, parameterTags.paramMaximumValue),
                            new Range(parameterTags.paramWarningMinimumValue, parameterTags.paramWarningMaximumValue), operations, conversion, channels));
                    }
                    else
                    {
                        System.Diagnostics.Trace.WriteLine("Channel is not found...");
                    }
                }
            }
        }

        /// <summary>
        /// Method to get DataPoint samples of a parameter at specific frequency or period for given timerange.
        /// If there is no data available for the given time then this method will return data starting from the previous sample.
        /// </summary>
        /// <param name="identifier">Parameter Identifier</param>
        /// <param name="startTime">Start time in nanoseconds since epoch.</param>
        /// <param name="endTime">End time in nanoseconds since epoch.</param>
        /// <returns>array DataPoints containing the value, status and relative timestamp of each sample.</returns>
        public override DataPoint[] GetSamples(string identifier, long startTime, long endTime)
        {
            // Channel id 0 and interval 0 are passed through. Per the summary, interval 0 returns
            // the logged samples rather than a resampled series.
            return FetchData(identifier, 0, startTime, endTime, 0);
        }

        /// <summary>
        /// Method to get DataPoint samples of a parameter of specific channel at specific frequency or period for given timerange.
        /// If there is no data available for the given time then this method will return data starting from the previous sample.
        /// </summary>
        /// <param name="identifier">Parameter Identifier</param>
        /// <param name="channelId">Channel Identifier</param>
        /// <param name="startTime">Start time in nanoseconds since epoch.</param>
        /// <param name="endTime">End time in nanoseconds since epoch.</param>
        /// <returns>array DataPoints containing the value, status and relative timestamp of each sample.</returns>
        public override DataPoint[] GetSamples(string identifier, uint channelId, long startTime, long endTime)
        {
            return FetchData(identifier, channelId, startTime, endTime, 0);
        }

        /// <summary>
        /// Method to get DataPoint data of a parameter at specific frequency or period for given timerange.
        ///     If interpolate=false, then it will return as many samples as there were logged between the two timestamps
        ///     If interpolate=true, then it will interpolate at a periodic of the or frequency.Currently only linear interpolate is supported.
        /// </summary>
        /// <param name="identifier">Parameter Identifier</param>
        /// <param name="startTime">Start time in nanoseconds since epoch.</param>
        /// <param name="endTime">End time in nanoseconds since epoch.</param>
        /// <param name="frequency">DataType Frequency value giving the period or interval to use when returning results.</param>
        /// <param name="interpolate">Flag to request interpolation of the values.</param>
        /// <returns>array DataPoints containing the value, status and relative timestamp of each sample.</returns>
        public override DataPoint[] GetData(string identifier, long startTime, long endTime, Frequency frequency, bool interpolate = false)
        {
            if (frequency == null)
            {
                throw (new ArgumentException("frequency object can not be null.", "frequency"));
            }
            // Non-positive rates are rejected before any native call is made.
            if (frequency.Hz() <= 0)
            {
                throw (new ArgumentException("frequency of the channel can not be zero or below zero.", "frequency"));
            }
            return FetchData(identifier, 0, startTime, endTime, frequency.Interval(), interpolate);
        }

        /// <summary>
        /// Method to get DataPoint data of a parameter of specific channel at specific frequency or period for given timerange.
        ///     If interpolate=false, then it will return as many samples as there were logged between the two timestamps
        ///     If interpolate=true, then it will interpolate at a periodic of the or frequency.Currently only linear interpolate is supported.
        /// </summary>
        /// <param name="identifier">Parameter Identifier</param>
        /// <param name="channelId">Channel Identifier</param>
        /// <param name="startTime">Start time in nanoseconds since epoch.</param>
        /// <param name="endTime">End time in nanoseconds since epoch.</param>
        /// <param name="frequency">DataType Frequency value giving the period or interval to use when returning results.</param>
        /// <param name="interpolate">Flag to request interpolation of the values.</param>
        /// <returns>array DataPoints containing the value, status and relative timestamp of each sample.</returns>
        public override DataPoint[] GetData(string identifier, uint channelId, long startTime, long endTime, Frequency frequency, bool interpolate = false)
        {
            if (frequency == null)
            {
                throw (new ArgumentException("frequency object can not be null.", "frequency"));
            }
            if (frequency.Hz() <= 0)
            {
                throw (new ArgumentException("frequency of the channel can not be zero or below zero.", "frequency"));
            }
            return FetchData(identifier, channelId, startTime, endTime, frequency.Interval(), interpolate);
        }

        /// <summary>
        /// Method to get DataPoint data of a parameter at specific frequency or period for given timerange.
        ///     If interpolate=false, then it will return as many samples as there were logged between the two timestamps
        ///     If interpolate=true, then it will interpolate at a periodic of the or frequency.Currently only linear interpolate is supported.
        /// </summary>
        /// <param name="identifier">Parameter Identifier</param>
        /// <param name="channelId">Channel Identifier</param>
        /// <param name="startTime">Start time in nanoseconds since epoch.</param>
        /// <param name="endTime">End time in nanoseconds since epoch.</param>
        /// <param name="interval">Interval value giving the interval to use when returning results.</param>
        /// <param name="interpolate">Flag to request interpolation of the values.</param>
        /// <returns>array DataPoints containing the value, status and relative timestamp of each sample.</returns>
        private DataPoint[] FetchData(string identifier, uint channelId, long startTime, long endTime, long interval, bool interpolate = false)
        {
            if (IsInputValid(identifier, startTime, endTime))
            {
                List<double> sessionValues = new List<double>();
                List<ushort> sessionStatus = new List<ushort>();
                List<long> sessionTimestamps = new List<long>();
                // The native call fills the three lists and returns the count. Each list must hold
                // at least count elements.
                var count = loadSessionFile.GetData(identifier, channelId, startTime, endTime, interval, sessionValues, sessionStatus, sessionTimestamps, interpolate);
                // The element fields are assigned in place, which works only because DataPoint is
                // a value type. Elements of a reference type would still be null here.
                DataPoint[] dataPoints = new DataPoint[count];

                for (int i = 0; i < count; i++)
                {
                    dataPoints[i].Value = sessionValues[i];
                    dataPoints[i].Status = (DataStatus)sessionStatus[i];
                    dataPoints[i].Timestamp = sessionTimestamps[i];
                }
                return dataPoints;
            }
            // Invalid input yields an empty array, never null.
            return (new DataPoint[0]);
        }

        /// <summary>
        /// Method to close the file session.
        /// </summary>
        public override void CloseSession()
        {
            Dispose();
        }

        /// <summary>
        /// Method to clean various resources used by this reader.
        /// </summary>
        public override void Dispose()
        {
            // This guard makes sure the native session is closed only once. Repeated Dispose or
            // CloseSession calls do nothing.
            if (!isDisposed)
            {
                loadSessionFile.CloseSession();
            }
            isDisposed = true;
        }

        /// <summary>
        /// Check validity of the input
        /// </summary>
        /// <param name="identifier">Parameter Identifier</param>
        /// <param name="startTime">Start time in nanoseconds since epoch.</param>
        /// <param name="endTime">End time in nanoseconds since epoch.</param>
        /// <returns></returns>
        private bool IsInputValid(string identifier, long startTime, long endTime)
        {
            // A null identifier gives an empty result rather than an exception.
            if (identifier == null)
                return false;

            if (startTime > endTime || endTime < StartTime)
                return false;

            return true;
        }

        /// <summary>
        /// These shared zero-length arrays are returned for invalid input so no new arrays are
        /// allocated. With zero length, their contents cannot be changed.
        /// </summary>
        static readonly double[] EmptyValues = new double[0];
        static readonly ushort[] EmptyStatuses = new ushort[0];
        static readonly long[] EmptyTimestamps = new long[0];

        /// <summary>
        /// Method to get DataPoint data of a parameter at specific frequency or period for given timerange.
        /// If there is no data available for the given time then this method will return data starting from the previous sample.
        /// </summary>
        /// <param name="identifier">Parameter Identifier</param>
        /// <param name="startTime">Start time in nanoseconds since epoch.</param>
        /// <param name="endTime">End time in nanoseconds since epoch.</param>
        /// <param name="values">returns array of samples</param>
        /// <param name="statuses">returns array of statuses</param>
        /// <param name="timestamps">returns array of relative timestamps</param>
        public override void GetSamples(string identifier, long startTime, long endTime, out double[] values, out ushort[] statuses, out long[] timestamps)
        {
            FetchData(identifier, 0, startTime, endTime, 0, false, out values, out statuses, out timestamps);
        }

        /// <summary>
        /// Method to get DataPoint data of a parameter of specified channel at specific frequency or period for given timerange.
        /// If there is no data available for the given time then this method will return data starting from the previous sample.
        /// </summary>
        /// <param name="identifier">Parameter Identifier</param>
        /// <param name="channelId">Channel Identifier</param>
        /// <param name="startTime">Start time in nanoseconds since epoch.</param>
        /// <param name="endTime">End time in nanoseconds since epoch.</param>
        /// <param name="values">returns array of samples</param>
        /// <param name="statuses">returns array of statuses</param>
        /// <param name="timestamps">returns array of relative timestamps</param>
        public override void GetSamples(string identifier, uint channelId, long startTime, long endTime, out double[] values, out ushort[] statuses, out long[] timestamps)
        {
            FetchData(identifier, channelId, startTime, endTime, 0, false, out values, out statuses, out timestamps);
        }

        /// <summary>
        /// Method to get DataPoint data of a parameter at specific frequency or period for given timerange.
        ///     If interpolate=false, then it will return as many samples as there were logged between the two timestamps
        ///     If interpolate=true, then it will interpolate at a periodic of the or frequency.Currently only linear interpolate is supported.
        /// </summary>
        /// <param name="identifier">Parameter Identifier</param>
        /// <param name="startTime">Start time in nanoseconds since epoch.</param>
        /// <param name="endTime">End time in nanoseconds since epoch.</param>
        /// <param name="frequency">DataType Frequency value giving the period or interval to use when returning results.</param>
        /// <param name="values">returns array of samples</param>
        /// <param name="statuses">returns array of statuses</param>
        /// <param name="timestamps">returns array of relative timestamps</param>
        /// <param name="interpolate">Flag to request interpolation of the values.</param>
        public override void GetData(string identifier, long startTime, long endTime, Frequency frequency, out double[] values, out ushort[] statuses, out long[] timestamps, bool interpolate = false)
        {
            if (frequency == null)
            {
                throw (new ArgumentException("frequency object can not be null.", "frequency"));
            }
            if (frequency.Hz() <= 0)
            {
                throw (new ArgumentException("frequency of the channel can not be zero or below zero.", "frequency"));
            }
            FetchData(identifier, 0, startTime, endTime, frequency.Interval(), interpolate, out values, out statuses, out timestamps);
        }

        /// <summary>
        /// Method to get DataPoint data of a parameter of specified channel at specific frequency or period for given timerange.
        ///     If interpolate=false, then it will return as many samples as there were logged between the two timestamps
        ///     If interpolate=true, then it will interpolate at a periodic of the or frequency.Currently only linear interpolate is supported.
        /// </summary>
        /// <param name="identifier">Parameter Identifier</param>
        /// <param name="channelId">Channel Identifier</param>
        /// <param name="startTime">Start time in nanoseconds since epoch.</param>
        /// <param name="endTime">End time in nanoseconds since epoch.</param>
        /// <param name="frequency">DataType Frequency value giving the period or interval to use when returning results.</param>
        /// <param name="values">returns array of samples</param>
        /// <param name="statuses">returns array of statuses</param>
        /// <param name="timestamps">returns array of relative timestamps</param>
        /// <param name="interpolate">Flag to request interpolation of the values.</param>
        public override void GetData(string identifier, uint channelId, long startTime, long endTime, Frequency frequency, out double[] values, out ushort[] statuses, out long[] timestamps, bool interpolate = false)
        {
            if (frequency == null)
            {
                throw (new ArgumentException("frequency object can not be null.", "frequency"));
            }
            if (frequency.Hz() <= 0)
            {
                throw (new ArgumentException("frequency of the channel can not be zero or below zero.", "frequency"));
            }
            FetchData(identifier, channelId, startTime, endTime, frequency.Interval(), interpolate, out values, out statuses, out timestamps);
        }

        /// <summary>
        /// This is the array-output form of FetchData. Results are copied into new arrays of
        /// exactly count length.
        /// </summary>
        private void FetchData(string identifier, uint channelId, long startTime, long endTime, long interval, bool interpolate, out double[] values, out ushort[] statuses, out long[] timestamps)
        {
            if (IsInputValid(identifier, startTime, endTime))
            {
                List<double> sessionValues = new List<double>();
                List<ushort> sessionStatus = new List<ushort>();
                List<long> sessionTimestamps = new List<long>();
                var count = loadSessionFile.GetData(identifier, channelId, startTime, endTime, interval, sessionValues, sessionStatus, sessionTimestamps, interpolate);
                statuses = new ushort[count];
                timestamps = new long[count];
                values = new double[count];
                for (int i = 0; i < count; i++)
                {
                    values[i] = sessionValues[i];
                    statuses[i] = sessionStatus[i];
                    timestamps[i] = sessionTimestamps[i];
                }
                return;
            }

            values = EmptyValues;
            statuses = EmptyStatuses;
            timestamps = EmptyTimestamps;
        }
    }
}
