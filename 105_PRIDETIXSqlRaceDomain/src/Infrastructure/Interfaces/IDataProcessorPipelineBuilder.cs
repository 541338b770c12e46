using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    /// <summary>
    /// Interface defintion for the builder of a pipeline strategy design pattern. The accessor should
    /// ask the Builder for a new strategy which will take specify which type of check to do on the data
    /// prior to handing it back to the exporter.
    /// A caller of this pattern should try to ensure that the strategy itself does not hold state as this
    /// means the accessor is then managing the sharing of the pipeline.
    /// </summary>
    internal interface IDataProcessorPipelineBuilder : IDisposable
    {

        /// <summary>
        /// Builds a strategy which filters to either deliver the data or samples or determines that the
        /// whole channel does not have the data reducing the samples to the minimum data to ascertain this
        /// There is no default data statistics builder as this would require the parallel scans as defined in the client
        /// Data Strategy. If the statistics builders are required from the system side, then these would be legacy to 
        /// 2022.4 and later unimplemented by this design ...
        /// </summary>
        /// <remarks>
        /// Synchro data may be interspersed within the periodic data and when a signal is defined to apply 
        /// a stepping function, synchro data needs to be ignored so that only periodic data is used.
        /// </remarks>
        IDictionary<bool, IDataProcessorPipeline> BuildForData();

        /// <summary>
        /// As the method above, except this has the all space filling samples are removed and only 3 min max medium etc 
        /// are generated. 
        /// </summary>
        /// <remarks>
        /// Synchro data may be interspersed within the periodic data and when a signal is defined to apply 
        /// a stepping function, synchro data needs to be ignored so that only periodic data is used.
        /// </remarks>
        IDictionary<bool, IDataProcessorPipeline> BuildAllForMinMaxData();

        /// <summary>
        /// Same as <see cref="BuildAllForMinMaxData"/>
        /// but with mean samples included.
        /// </summary>
        IDictionary<bool, IDataProcessorPipeline> BuildAllForMinMaxMeanData();

        /// <summary>
        /// Downstream filter for the pipeline execution (for Samples), typically added to the end of the 
        /// strategy execution in client side
        /// </summary>
        IDataProcessorPipeline BuildForSamples();

        /// <summary>
        /// Downstream filter for the pipeline execution (for Samples) with <see cref="SampleIncrement"/> &lt; 0, 
        /// typically added to the end of the strategy execution in clientside
        /// </summary>
        IDataProcessorPipeline BuildForReversedSamples();

        /// <summary>
        /// Downstream filter for the pipeline execution (for Statistics), typically added to the end of the 
        /// strategy execution in client side
        /// </summary>
        IDataProcessorPipeline BuildForStatistics();
    }
}
