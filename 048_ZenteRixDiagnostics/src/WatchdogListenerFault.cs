/*
 * An empty [DataContract] type with no members, so it serializes with no data.
 */
using System.Runtime.Serialization;

namespace ZenteRix.Diagnostics;

[DataContract]
public sealed class WatchdogListenerFault
{
}
