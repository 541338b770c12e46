/*
 * Keeps only the text of the most recently ended operation. OnEndOperation overwrites Value when
 * given another LogLastTracerResult and ignores a null or any other result type.
 */
namespace ZenteRix.Diagnostics.Tracer
{
    public sealed class LogLastTracerResult : ITracerResult
    {
        public LogLastTracerResult(string value)
        {
            this.Value = value;
        }

        public string Value { get; private set; }

        #region ITracerResult implementation

        public void OnEndOperation(ITracerResult result)
        {
            if (result is LogLastTracerResult logLastTracerResult)
            {
                this.Value = logLastTracerResult.Value;
            }
        }

        public void OnStartOperation(ITracerResult result)
        {
            // do nothing
        }

        #endregion
    }
}
