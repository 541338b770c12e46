namespace ZenteRix.Diagnostics.Tracer.Internal
{
    /// <summary>
    /// Adds internal features to the <see cref="ITracerManager"/>.
    /// </summary>
    internal interface ITracerManagerInternal : ITracerManager
    {
        /// <summary>
        /// Records an event in the logs.
        /// </summary>
        /// <param name="tracer">The tracer calling this.</param>
        /// <param name="name">The name of the event.</param>
        /// <param name="description">The description of the event.</param>
        void AddEvent(ITracer tracer, string name, string description);

        /// <summary>
        /// Traces the end of an operation (by name).
        /// </summary>
        /// <param name="tracer">The tracer calling this.</param>
        /// <param name="name">The name of the operation.</param>
        /// <param name="result">The result that should be set for the method.</param>
        /// <param name="success">A flag indicating if method was successful or not.</param>
        void EndOperation(ITracer tracer, string name, ITracerResult result, bool success);

        /// <summary>
        /// Marks the point in code where a method is entered.
        /// </summary>
        /// <param name="tracer">The tracer calling this method.</param>
        /// <param name="className">The class owning the function.</param>
        /// <param name="functionName">The name of the function being called.</param>
        /// <param name="text">Additional text to associate with entering the method.</param>
        void EnterMethod(ITracer tracer, string className, string functionName, string text);

        /// <summary>
        /// Marks the point in code where a method exits.
        /// </summary>
        /// <param name="tracer">The tracer calling this method.</param>
        /// <param name="className">The class owning the function.</param>
        /// <param name="functionName">The name of the function that is exiting.</param>
        /// <param name="text">Additional text to associate with exiting the method.</param>
        /// <param name="success">A flag indicating if method was successful or not.</param>
        void ExitMethod(ITracer tracer, string className, string functionName, string text, bool success);

        /// <summary>
        /// Removes an operation (by name).
        /// </summary>
        /// <param name="tracer">The tracer calling this method.</param>
        /// <param name="name">The operation name to reset.</param>
        void RemoveOperation(ITracer tracer, string name);

        /// <summary>
        /// Removes a tracer.
        /// </summary>
        /// <param name="tracer">The tracer to remove.</param>
        void RemoveTracer(ITracer tracer);

        /// <summary>
        /// Resets the start time of an operation.
        /// </summary>
        /// <param name="tracer">The tracer calling this method.</param>
        /// <param name="name">The name of the operation.</param>
        void ResetOperation(ITracer tracer, string name);

        /// <summary>
        /// Starts the timing of an operation.
        /// </summary>
        /// <param name="tracer">The tracer calling this method.</param>
        /// <param name="name">The name of the operation.</param>
        /// <param name="description">The description of the operation.</param>
        /// <param name="result">The result to set, if any.</param>
        void StartOperation(ITracer tracer, string name, string description, ITracerResult result);

        /// <summary>
        /// Traces a message.
        /// </summary>
        /// <param name="category">The category to trace the message in.</param>
        /// <param name="text">The text to trace.</param>
        void Trace(string category, string text);

        /// <summary>
        /// Traces a message and includes the corresponding method call on the stack.
        /// </summary>
        /// <param name="categories">Categories to trace the message in.</param>
        /// <param name="text">The text to trace.</param>
        void Trace(string[] categories, string text);
    }
}
