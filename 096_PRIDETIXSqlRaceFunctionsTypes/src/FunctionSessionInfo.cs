/*
 * Pairs an output Guid with parameter id strings for data contract serialization. ParameterIds
 * starts as null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIDETIX.SqlRace.Functions.Types;


[DataContract]
public sealed class FunctionSessionInfo
{
    [DataMember]
    public Guid OutputGuid { get; set; }

    [DataMember]
    public List<string> ParameterIds { get; set; }
}
