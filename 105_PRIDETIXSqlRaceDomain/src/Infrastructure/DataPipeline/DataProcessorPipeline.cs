/*
 * Runs parameter data through an ordered list of processors, each stage getting the previous
 * stage's output. Stages are appended through AddStage or AddStages, and disposing the pipeline
 * disposes each stage once.
 */
using PRIDETIX.SqlRace.Common.Extensions;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    /// <summary>
    /// A DataProcessorPipeline is made up of a sequential list of optional DataProcessors followed by a finishing DataMerger.
    /// </summary>
    internal sealed class DataProcessorPipeline : IDataProcessorPipeline
    {
        /// <summary>
        /// The order of this list is the execution order.
        /// </summary>
        private readonly List<IDataProcessor> pipelineStages;
        private bool disposed;

        public DataProcessorPipeline()
        {
            pipelineStages = new List<IDataProcessor>();
        }

        public List<IDataProcessor> PipelineStages => pipelineStages;

        public void AddStage(IDataProcessor dataProcessorStage)
        {
            if (dataProcessorStage is null)
            {
                throw new ArgumentNullException(nameof(dataProcessorStage));
            }
            PipelineStages.Add(dataProcessorStage);
        }

        /// <summary>
        /// A null in the sequence throws when it is reached, and any stages before it stay added.
        /// </summary>
        public void AddStages(IEnumerable<IDataProcessor> stages)
        {
            foreach (var stage in stages)
            {
                AddStage(stage);
            }
        }

        /// <summary>
        /// Execute the pipeline.
        /// </summary>
        public IParameterData Execute(IParameterData parameterData)
        {
            // With no stages, the input is returned unchanged.
            foreach (var pipelineComponent in PipelineStages)
            {
                parameterData = pipelineComponent.ProcessData(parameterData);
            }
            return parameterData;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The disposed flag makes repeated calls do nothing. Stages are disposed through
        /// SafeDispose but stay in the list.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            disposed = true;

            if (disposing)
            {
                if (PipelineStages is not null)
                {
                    foreach (var pipelineComponent in PipelineStages)
                    {
                        pipelineComponent.SafeDispose();
                    }
                }
            }
        }
    }
}
