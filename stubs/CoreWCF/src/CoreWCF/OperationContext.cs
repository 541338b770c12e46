// Stand-in for CoreWCF.OperationContext (CoreWCF.Primitives): the context of the service call in progress (its session and the caller's callback channel), set by whoever dispatches the call; the stand-in frames no net.tcp traffic, so outside a dispatch Current is null.
using System.Threading;

namespace CoreWCF
{
    public sealed class OperationContext
    {
        private static readonly AsyncLocal<OperationContext> current = new AsyncLocal<OperationContext>();
        private readonly object callbackChannel;

        public OperationContext(string sessionId, object callbackChannel)
        {
            SessionId = sessionId;
            this.callbackChannel = callbackChannel;
        }

        /// <summary>
        /// Flows with the call, so the operation and anything it awaits see the same context.
        /// </summary>
        public static OperationContext Current
        {
            get { return current.Value; }
            set { current.Value = value; }
        }

        public string SessionId { get; }

        /// <summary>
        /// The caller's channel for the contract's callback contract; null when the caller gave
        /// none of that type.
        /// </summary>
        public T GetCallbackChannel<T>()
        {
            return callbackChannel is T channel ? channel : default(T);
        }
    }
}
