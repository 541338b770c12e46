/*
 * Brackets one method call for a tracer. Constructing it evaluates the enter text and reports
 * entry at once, and Dispose reports exit with a text and a success flag, so it belongs in a using
 * block. Success is assumed unless Failed is called, and either Failed or Success can also supply
 * the exit text.
 */
namespace ZenteRix.Diagnostics.Tracer
{
    using System;

    public struct TracerMethodCall : IDisposable
    {
        private readonly string callerName;
        private readonly Func<string> exitFunc;
        private string exitText;
        private bool success;

        internal TracerMethodCall(ITracer tracer, Func<string> enterFunc, Func<string> exitFunc, string callerName)
        {
            this.Tracer = tracer;

            this.exitFunc = exitFunc;

            this.callerName = callerName;

            var enterText = enterFunc?.Invoke() ?? string.Empty;

            this.exitText = string.Empty;

            this.success = true;

            this.Tracer.EnterMethod(enterText, this.callerName);
        }

        public ITracer Tracer { get; }

        /// <summary>
        /// exitFunc runs only if neither Failed nor Success left a non-empty text, so passing an
        /// empty text still falls back to it.
        /// </summary>
        public void Dispose()
        {
            if (string.IsNullOrEmpty(this.exitText))
            {
                this.exitText = this.exitFunc?.Invoke() ?? string.Empty;
            }

            this.Tracer.ExitMethod(this.exitText, this.success, this.callerName);
        }

        /// <summary>
        /// Mark the traced method call as failed.
        /// </summary>
        public void Failed(string format, params object[] args)
        {
            // Without args the text is used verbatim, so braces in it are not parsed. With args it
            // goes through string.Format, which throws if a placeholder has no matching argument.
            this.exitText = args.Length > 0 ? string.Format(format, args) : format;
            this.success = false;
        }

        /// <summary>
        /// Mark the traced method call as successful.
        /// </summary>
        public void Success(string format, params object[] args)
        {
            this.exitText = args.Length > 0 ? string.Format(format, args) : format;
            this.success = true;
        }
    }
}
