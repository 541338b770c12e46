namespace ZenteRix.Diagnostics.Tracer
{
    using System;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Defines the tracer interface, which is responsible for providing facilities to log processes, threads, messages, methods and operations.
    /// </summary>
    public interface ITracer : IDisposable
    {
        /// <summary>
        /// Gets the tracing category.
        /// </summary>
        string Category { get; }

        /// <summary>
        /// Gets the name of the class who created this tracer.
        /// </summary>
        string ClassName { get; }

        /// <summary>
        /// Gets or sets a flag indicating if tracing is enabled of not.
        /// </summary>
        bool IsTracingEnabled { get; set; }

        /// <summary>
        /// Gets the tracer manager.
        /// </summary>
        ITracerManager TracerManager { get; }

        /// <summary>
        /// Traces an event that has occurred.
        /// </summary>
        /// <param name="name">The name of the event.</param>
        /// <param name="format">The format of the message.</param>
        /// <param name="args">The arguments for formatting the message.</param>
        void AddEvent(string name, string format, params object[] args);

        /// <summary>
        /// Traces the end of an operation (by name).
        /// </summary>
        /// <param name="name">The name of the operation.</param>
        /// <param name="result">The result that should be set for the operation.</param>
        /// <param name="success">A flag indicating if method was successful or not.</param>
        void EndOperation(string name, ITracerResult result = null, bool success = true);

        /// <summary>
        /// Marks the point in code where a method is entered.
        /// </summary>
        /// <param name="text">Additional text to associate with entering the method.</param>
        /// <param name="callerName">The name of the caller.</param>
        void EnterMethod(string text = "", [CallerMemberName] string callerName = "");

        /// <summary>
        /// Marks the point in code where a method exits.
        /// </summary>
        /// <param name="text">Additional text to associate with exiting the method.</param>
        /// <param name="success">A flag indicating if method was successful or not.</param>
        /// <param name="callerName">The name of the caller.</param>
        void ExitMethod(string text = "", bool success = true, [CallerMemberName] string callerName = "");

        /// <summary>
        /// Removes all operations.
        /// </summary>
        void RemoveAllOperations();

        /// <summary>
        /// Removes an operation (by name).
        /// </summary>
        /// <param name="name">The operation name to reset.</param>
        void RemoveOperation(string name);

        /// <summary>
        /// Resets all operations.
        /// </summary>
        void ResetAllOperations();

        /// <summary>
        /// Resets an operation (by name).
        /// </summary>
        /// <param name="name">The operation name to reset.</param>
        void ResetOperation(string name);

        /// <summary>
        /// Starts an operation.
        /// </summary>
        /// <param name="name">The name of the operation.</param>
        /// <param name="description">The description of the operation.</param>
        /// <param name="result">The result to set, if any.</param>
        void StartOperation(string name, string description, ITracerResult result = null);

        /// <summary>
        /// Traces a message.
        /// </summary>
        /// <param name="format">The format of the message.</param>
        /// <param name="args">The arguments for formatting the message.</param>
        void Trace(string format, params object[] args);

        /// <summary>
        /// Traces a message and includes the corresponding method call on the stack.
        /// </summary>
        /// <param name="additionalCategories">Additional categories in which to trace the message, or <c>null</c> if not applicable.</param>
        /// <param name="format">The format of the message.</param>
        /// <param name="args">The arguments for formatting the message.</param>
        void Trace(string[] additionalCategories, string format, params object[] args);

        /// <summary>
        /// Traces a method call.
        /// </summary>
        /// <param name="enterFunc">The function to evaluate for the start, or <c>null</c> if not applicable.</param>
        /// <param name="exitFunc">The function to evaluate for the end, or <c>null</c> if not applicable.</param>
        /// <param name="callerName">Provided by the compiler, and indicates the method that this method is being called from.</param>
        /// <returns>A <see cref="TracerMethodCall"/> that can be used to track the completion of this method.</returns>
        TracerMethodCall TraceMethodCall(Func<string> enterFunc = null, Func<string> exitFunc = null, [CallerMemberName] string callerName = "");

        /// <summary>
        /// Traces a method call for the provided message.
        /// </summary>
        /// <param name="label">A label to provide additional information about the method.</param>
        /// <param name="enterFunc">The function to evaluate for the start, or <c>null</c> if not applicable.</param>
        /// <param name="exitFunc">The function to evaluate for the end, or <c>null</c> if not applicable.</param>
        /// <param name="callerName">Provided by the compiler, and indicates the method that this method is being called from.</param>
        /// <returns>A <see cref="TracerMethodCall"/> that can be used to track the completion of this method.</returns>
        TracerMethodCall TraceMethodCall(string label, Func<string> enterFunc = null, Func<string> exitFunc = null, [CallerMemberName] string callerName = "");

        /// <summary>
        /// Traces an operation that's on-going and will return the reference to the .
        /// </summary>
        /// <param name="name">The name of the operation.</param>
        /// <param name="description">The description of the operation.</param>
        /// <param name="result">The optional call that can be set when the operation is completed.</param>
        /// <param name="resultFunc">The optional call that can be used to update the result at the end of the call.</param>
        /// <returns>A <see cref="TracerOperation"/> object that can be used to end the operation.</returns>
        TracerOperation TraceOperation(string name, string description, ITracerResult result = null, Func<string, ITracerResult> resultFunc = null);
    }
}
