/*
 * Brackets a traced operation. The constructor reports its start with an initial result, and
 * Dispose reports its end with a success flag and a result. If neither Failed nor Success is
 * called, the operation counts as successful, and resultFunc, given the operation name, supplies
 * the result.
 */
namespace ZenteRix.Diagnostics.Tracer
{
    using System;

    public struct TracerOperation : IDisposable
    {
        private readonly string name;
        private readonly State state;
        private readonly Func<string, ITracerResult> resultFunc;

        internal TracerOperation(ITracer tracer, string name, string description, ITracerResult result, Func<string, ITracerResult> resultFunc)
        {
            this.Tracer = tracer;

            this.name = name;

            this.resultFunc = resultFunc;

            // State is a class, so every copy of this struct shares one flag and one result, and
            // marks made on any copy reach Dispose.
            this.state = new State();

            this.Tracer.StartOperation(this.name, description, result);
        }

        public ITracer Tracer { get; }

        public void Dispose()
        {
            var successValue = this.state.Success ?? true;

            // An explicit result from Success skips resultFunc, and a failed operation gets no
            // computed result.
            if (successValue && this.state.ResultOnSuccess == null)
            {
                this.state.ResultOnSuccess = this.resultFunc?.Invoke(this.name);
            }

            this.Tracer.EndOperation(this.name, this.state.ResultOnSuccess, successValue);
        }

        /// <summary>
        /// Mark the traced operation as failed.
        /// </summary>
        public void Failed()
        {
            this.state.Success = false;
        }

        /// <summary>
        /// Mark the traced operation as successful.
        /// </summary>
        public void Success(ITracerResult result = null)
        {
            // Passing null keeps resultFunc as the source of the result at Dispose.
            this.state.ResultOnSuccess = result;
            this.state.Success = true;
        }

        private sealed class State
        {
            public bool? Success;
            public ITracerResult ResultOnSuccess;
        }
    }
}
