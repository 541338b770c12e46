namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A virtual input parameter
    /// </summary>
    public class VirtualInputParameter : IVirtualInput, IDisposable
    {
        /// <summary>
        /// Stores whether this instance has already been disposed
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// Gets the value.
        /// </summary>
        public double Value
        {
            get {
                return this.currentValue;
            }
        }

        /// <summary>
        /// Gets the samples.
        /// </summary>
        public IList<VirtualSample> Samples
        {
            // The list is in ascending timestamp order because SortedList keeps its keys sorted.
            get { return this.SampleDictionary.Values; }
        }

        /// <summary>
        /// Keyed by timestamp, so a later sample with the same timestamp replaces the earlier one.
        /// </summary>
        internal SortedList<long, VirtualSample> SampleDictionary = new SortedList<long, VirtualSample>();

        /// <summary>
        /// Replaces the sample data.
        /// </summary>
        /// <param name="sourceSamples">The source samples.</param>
        public void SetSampleData(List<VirtualSample> sourceSamples)
        {
            // Replaces the whole collection instead of merging; the capacity hint is the source
            // count.
            this.SampleDictionary = new SortedList<long, VirtualSample>(sourceSamples.Count);
            this.AddSampleData(sourceSamples);
        }

        /// <summary>
        /// Creates the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="applicationGroup">The application group.</param>
        /// <returns></returns>
        public static VirtualInputParameter Create(string name, string applicationGroup)
        {
            // Identifier takes the form name:applicationGroup, e.g. "speed" with group "VIRT"
            // gives "speed:VIRT".
            return new VirtualInputParameter { Identifier = string.Format("{0}:{1}", name, applicationGroup), Name = name };
        }

        /// <summary>
        /// Adds the sample data.
        /// </summary>
        /// <param name="sourceSamples">The source samples.</param>
        public void AddSampleData(List<VirtualSample> sourceSamples)
        {
            foreach (var virtualSample in sourceSamples)
            {
                // The indexer overwrites on a duplicate timestamp, where Add would throw.
                this.SampleDictionary[virtualSample.Timestamp] = virtualSample;
            }
        }

        /// <summary>
        /// Adds the sample data.
        /// </summary>
        /// <param name="sourceSample">The sample to add.</param>
        public void AddSampleData(VirtualSample sourceSample)
        {
            this.SampleDictionary[sourceSample.Timestamp] = sourceSample;
        }

        /// <summary>
        /// Sets the current value.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SetCurrentValue(double value)
        {
            this.currentValue = value;
        }

        private double currentValue;

        #region IDisposable Implementation

        /// <summary>Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.</summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Internal method to dispose all objects
        /// </summary>
        /// <param name="disposing">Flag indicating whether the object is disposing or not.</param>
        private void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing after the first.
            if (this.disposed == false)
            {
                if (disposing)
                {
                    // Disposing swaps in an empty collection, so Samples stays usable and returns
                    // no items afterwards.
                    this.SampleDictionary = new SortedList<long, VirtualSample>();
                }

                this.disposed = true;
            }
        }

        #endregion
    }
}
