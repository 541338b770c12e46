/*
 * Builds typed CoreWCF fault exceptions whose code is a named subcode under the standard receiver
 * code, for service-side failures, or sender code, for bad client requests. The subcode defaults
 * through CallerMemberName to the calling member, so throwing from GetAlarm gives subcode
 * "GetAlarm". Overloads without a fault argument construct an empty detail and need a
 * parameterless constructor; InvalidArgumentFault has none, so it must use the overloads that take
 * the detail.
 */
using System.Runtime.CompilerServices;
using CoreWCF;

namespace ZenteRix.Automation.Api.Faults
{
    public static class FaultFactory
    {
        public static FaultException<TFault> CreateReceiverFault<TFault>(string reason, [CallerMemberName]string code = "") where TFault : new()
        {
            return new FaultException<TFault>(new TFault(), new FaultReason(reason), FaultCode.CreateReceiverFaultCode(new FaultCode(code)));
        }

        public static FaultException<TFault> CreateReceiverFault<TFault>(TFault fault, string reason, [CallerMemberName]string code = "")
        {
            return new FaultException<TFault>(fault, new FaultReason(reason), FaultCode.CreateReceiverFaultCode(new FaultCode(code)));
        }

        public static FaultException<TFault> CreateSenderFault<TFault>(string reason, [CallerMemberName]string code = "") where TFault : new()
        {
            return new FaultException<TFault>(new TFault(), new FaultReason(reason), FaultCode.CreateSenderFaultCode(new FaultCode(code)));
        }

        public static FaultException<TFault> CreateSenderFault<TFault>(TFault fault, string reason, [CallerMemberName]string code = "")
        {
            return new FaultException<TFault>(fault, new FaultReason(reason), FaultCode.CreateSenderFaultCode(new FaultCode(code)));
        }
    }
}
