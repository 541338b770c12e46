using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    /// <summary>
    /// Interface for the pipeline execution strategy. The Data Accessor needs this to do the filtering and 
    /// calculation of data by systematically executing the pipeline for the request and supply the data.
    /// </summary>
    internal interface IDataProcessorPipeline : IDisposable
    {

        /// <summary>
        /// The stages in the order they run; each stage receives the data returned by the one
        /// before it.
        /// </summary>
        List<IDataProcessor> PipelineStages { get; }

        /// <summary>
        /// Appends one stage to the end of the pipeline.
        /// </summary>
        void AddStage(IDataProcessor dataProcessorStage);

        /// <summary>
        /// Appends the stages in the order they are enumerated.
        /// </summary>
        void AddStages(IEnumerable<IDataProcessor> stages);

        /// <summary>
        /// Executes the pipeline on the supplied Parameter Data and returns either raw or
        /// statistics data as specified within the pipeline execution
        /// </summary>
        /// <param name="parameterData">Parameter Data fetched from storage which supplies the sample source</param>
        /// <returns>Optionally transformed parameter parameter data</returns>
        IParameterData Execute(IParameterData parameterData);
    }
}
