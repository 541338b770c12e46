namespace ZenteRix.Diagnostics.Tracer
{
    /// <summary>
    /// Defines the interface related to a tracer result.
    /// </summary>
    public interface ITracerResult
    {
        /// <summary>
        /// Gets the value for the result.
        /// </summary>
        string Value { get; }

        /// <summary>
        /// Called when the operation is completed.
        /// </summary>
        /// <param name="result">The result object being used, in case the same one is required for lookups.</param>
        void OnEndOperation(ITracerResult result);

        /// <summary>
        /// Called when the operation is started.
        /// </summary>
        /// <param name="result">The result object being used, in case the same one is required for lookups.</param>
        void OnStartOperation(ITracerResult result);
    }
}
