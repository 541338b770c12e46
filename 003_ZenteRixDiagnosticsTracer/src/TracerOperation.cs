namespace ZenteRix.Diagnostics.Tracer
{
    using System;

    /// <summary>
    /// Starts an operation on construction and ends it on Dispose; an unmarked operation counts as
    /// successful.
    /// </summary>
    public struct TracerOperation : IDisposable
    {
        private readonly string name;
        private ITracerResult resultOnSuccess;
        private readonly Func<string, ITracerResult> resultFunc;
        private bool? success;

        internal TracerOperation(ITracer tracer, string name, string description, ITracerResult result, Func<string, ITracerResult> resultFunc)
        {
            this.Tracer = tracer;

            this.name = name;

            this.resultFunc = resultFunc;

            this.resultOnSuccess = null;

            this.success = null;

            this.Tracer.StartOperation(this.name, description, result);
        }

        public ITracer Tracer { get; }

        public void Dispose()
        {
            var successValue = this.success ?? true;

            // The result function runs only on success when Success supplied no result; failed
            // operations end with a null result.
            if (successValue && this.resultOnSuccess == null)
            {
                this.resultOnSuccess = this.resultFunc?.Invoke(this.name);
            }

            this.Tracer.EndOperation(this.name, this.resultOnSuccess, successValue);
        }

        /// <summary>
        /// Mark the traced operation as failed.
        /// </summary>
        public void Failed()
        {
            this.success = false;
        }

        /// <summary>
        /// Mark the traced operation as successful.
        /// </summary>
        public void Success(ITracerResult result = null)
        {
            this.resultOnSuccess = result;
            this.success = true;
        }
    }
}
