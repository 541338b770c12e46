using System;
using PRIDETIX.SqlRace.Functions;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    /// <summary>
    /// DataProcessors are expected to operate on the source samples of Parameter Data and update it
    /// by either enriching it's contents or narrowing it. 
    /// </summary>
    /// <remarks>
    /// The core functions of the pipeline are represented as processors but the pipeline design lends
    /// itself to extending the Analysis functions into the Parameter Data so they can be run at 
    /// acquisition as well if desired still using a common pipeline.
    /// - Statistics - Processing functions like Mapping and other analytics would form part of the Parameter Data
    /// These would be installed in the pipeline to run those as a result of the Sample Processing and there
    /// must be at least one defined dataprocessor after running the pipeline stage to populate the source data
    /// of the Parameter Data
    /// - Filtering - Processors to act on the data acquired from the database, if we decide to perform filtering
    /// client side, this would be implemented as series of dataprocessors before any sample activity occurs.
    /// - Sampling as in the current architecture is a dataprocessor but specialized to the Parameter Data class
    /// </remarks>
    internal interface IDataProcessor : IDisposable
    {
        /// <summary>
        /// Process the data but may throw an exception caught within the pipeline or the executing function 
        /// depending with position. The exceptions if unhandled have an adverse impact on data quality
        /// as processors do not get the opportunity to finish. 
        /// </summary>
        /// <remarks>
        /// Currently the working consensus is, should any processor fail, that data is populated with the first 
        /// segment of source samples for each channel and further changes to the data are ignored (to maintain
        /// some form of ordering to the creational logic of the pipeline execution)
        /// </remarks>
        /// <exception cref="SignalDataIncompleteException">
        /// Where required data for the operation is out of the band defined within the pipeline construction
        /// </exception>
        /// <exception cref="ProcessingException">
        /// Error whilst processing the pipeline
        /// </exception>
        IParameterData ProcessData(IParameterData data);
    }
}
