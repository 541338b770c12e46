using System;
using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

namespace PRIDETIX.SqlRace.Domain.FileSession
{
    /// <summary>
    /// Interface that describes the session loader.
    /// </summary>
    public interface ISessionLoader
    {
        /// <summary>
        /// True when PrepareFileForLoadingSessionInformationAndConfiguration was called with
        /// detailsOnly set.
        /// </summary>
        bool IsPreparedForDetailsOnly { get; }

        /// <summary>
        /// Events mark the load stages: the file, its configuration becoming available, then the
        /// configuration being loaded.
        /// </summary>
        event EventHandler<FileSessionFileLoadedEventArgs> OnFileSessionFileLoadedEvent;
        event EventHandler<FileSessionConfigurationAvailableEventArgs> OnFileSessionConfigurationAvailableEvent;
        event EventHandler<FileSessionConfigurationLoadedEventArgs> OnFileSessionConfigurationLoadedEvent;

        /// <summary>
        /// Data calls need PrepareFileForRetrievingData to have returned true first.
        /// </summary>
        ISamplesDataResult GetSamplesForParameter(string parameterIdentifier, long startTime,
                                                  long endTime);
        ISamplesDataResult GetNextSamples(string parameterIdentifier, long startTime,
                                          int maximumNumberOfSamples);
        /// <summary>
        /// GetPrevSamples searches backwards from startTime, returning at most
        /// maximumNumberOfSamples samples.
        /// </summary>
        ISamplesDataResult GetPrevSamples(string parameterIdentifier, long startTime,
                                          int maximumNumberOfSamples);
        DataStatusType GetNextSample(string parameterIdentifier, long startTime,
                                     out double sample, out long timestamp);
        DataStatusType GetPrevSample(string parameterIdentifier, long startTime,
                                     out double sample, out long timestamp);
        /// <summary>
        /// Samples at sampleRate between startTime and endTime; interpolate says whether values
        /// between samples are filled in.
        /// </summary>
        ISamplesDataResult GetDataForParameter(string parameterIdentifier, long startTime,
                                               long endTime, long sampleRate, bool interpolate);
        /// <summary>
        /// The overload without times returns every event in the file.
        /// </summary>
        IEnumerable<Event> GetEventData();
        IEnumerable<Event> GetEventData(long startTime, long endTime);
        /// <summary>
        /// Null when the file has no epoch date.
        /// </summary>
        DateTime? GetSessionEpochDate();

        /// <summary>
        /// Returns an instance of ISessionInformation from the current file session if the underlying driver can deliver the data.
        /// </summary>
        /// <returns></returns>
        ISessionInformation LoadSessionInformation();

        /// <summary>
        /// Returns an instance of ISessionConfiguration from the current file session if the underlying driver can deliver the data.
        /// </summary>
        /// <returns></returns>
        IEnumerable<ISessionConfiguration> LoadSessionConfiguration();

        /// <summary>
        /// Method that 'handshakes' with the Loader: prepares it for loading Session Infomation and associated Configuration data.
        /// This Method needs to be called and return successfully before a file session can be returned from a previous call
        /// to PrepareFileForLoadingSessionInformationAndConfiguration-method.
        /// </summary>
        /// <returns>
        /// True if the loader was able to prepare the session at file path provided for loading related SessionInformation and SessionConfiguration.
        /// False if the loader failed and no loading could be realized.
        /// </returns>
        bool PrepareFileForLoadingSessionInformationAndConfiguration(string filePath, bool detailsOnly);


        /// <summary>
        /// Method that 'handshakes' with the Loader: prepares it for retrieving data samples.
        /// This Method needs to be called and return successfully before a file session can be returned from a previous call
        /// to PrepareFileForRetrievingData-method.
        /// </summary>
        /// <returns>
        /// True if the loader was able to prepare the session at file path provided for retreiving data samples.
        /// False if the loader failed and no data sampling will be possible.
        /// </returns>
        bool PrepareFileForRetrievingData(string filePath);

        /// <summary>
        /// Writes one named detail value for the loaded session.
        /// </summary>
        void UpdateSessionDetail(string detailName, string detailValue);

        /// <summary>
        /// Closes Session
        /// </summary>
        void CloseSession();
    }
}
