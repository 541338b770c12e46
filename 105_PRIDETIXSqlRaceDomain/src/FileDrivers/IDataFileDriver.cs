/*
 * Declares the reader over one recorded data file. It gives session-level facts (identifier, start
 * and end times, recording time, epoch date), laps, markers and constants. It also gives metadata
 * per parameter identifier and sample access by time. LoadForInfoAndConfig and LoadForData each
 * return a bool and split loading into an information-and-configuration stage and a data stage.
 */
using System;
using System.Collections.Generic;
using SELNEVO.Core;
using PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline;

namespace PRIDETIX.SqlRace.Domain.FileDrivers
{
    internal interface IDataFileDriver
    {
        long EndTime { get; }
        string Identifier { get; }
        IList<string> ParameterIdentifiers { get; }
        IDictionary<string, string> ParameterUnits { get; }
        IEnumerable<Lap> GetLaps();
        IEnumerable<Marker> GetMarkers();

        /// <summary>
        /// Method that gets Constants for the file session being loaded.
        /// </summary>
        /// <returns>
        /// A enumarable collection of constant objects; could be empty if 
        /// no constant present in the information file of the FileSession.
        /// </returns>
        IEnumerable<Constant> GetConstants();

        long StartTime { get; }
        DateTime TimeOfRecording { get; }

        /// <summary>
        /// Returns one sample and its timestamp through out parameters, with a DataStatusType for
        /// the outcome; GetPrevSample has the same shape.
        /// </summary>
        DataStatusType GetNextSample(string parameterIdentifier, long startTime, out double sample, out long timestamp);
        /// <summary>
        /// Returns at most maximumNumberOfSamples samples from startTime as an ISamplesDataResult.
        /// </summary>
        ISamplesDataResult GetNextSamples(string parameterIdentifier, long startTime, int maximumNumberOfSamples);
        string GetParameterDescription(string parameterIdentifier);
        /// <summary>
        /// Takes the value to format along with the parameter identifier.
        /// </summary>
        string GetParameterFormat(string parameterIdentifier, double value);
        string GetParameterApplicationGroup(string parameterIdentifier);
        string GetParameterApplicationGroupDescription(string parameterIdentifier);
        string GetParameterGroup(string parameterIdentifier);
        double GetParameterMaxValue(string parameterIdentifier);
        double GetParameterMinValue(string parameterIdentifier);
        string GetParameterName(string parameterIdentifier);
        string GetParameterUnit(string parameterIdentifier);
        DataStatusType GetPrevSample(string parameterIdentifier, long startTime, out double sample, out long timestamp);
        ISamplesDataResult GetPrevSamples(string parameterIdentifier, long startTime, int maximumNumberOfSamples);
        /// <summary>
        /// Returns the samples between startTime and endTime.
        /// </summary>
        ISamplesDataResult GetSamplesForParameter(string parameterIdentifier, long startTime, long endTime);

        DateTime? GetSessionEpochDate();
        bool LoadForData();
        bool LoadForInfoAndConfig();
    }
}
