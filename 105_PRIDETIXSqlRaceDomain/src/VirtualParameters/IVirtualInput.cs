using System;
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    /// <summary>
    /// IVirtualInput
    /// </summary>
    public interface IVirtualInput : IDisposable
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; set; }
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        string Identifier { get; set; }
        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        double Value { get; }

        /// <summary>
        /// Gets the samples.
        /// </summary>
        /// <value>
        /// The samples.
        /// </value>
        IList<VirtualSample> Samples { get; }

        /// <summary>
        /// Sets the current value.
        /// </summary>
        /// <param name="value">The value.</param>
        void SetCurrentValue(double value);
        /// <summary>
        /// Sets the sample data.
        /// </summary>
        /// <param name="sourceSamples">The source samples.</param>
        void SetSampleData(List<VirtualSample> sourceSamples);
        /// <summary>
        /// Adds the sample data.
        /// </summary>
        /// <param name="sourceSamples">The source samples.</param>
        void AddSampleData(List<VirtualSample> sourceSamples);
        /// <summary>
        /// Adds the sample data.
        /// </summary>
        /// <param name="sourceSample">The source sample.</param>
        void AddSampleData(VirtualSample sourceSample);
    }
}
