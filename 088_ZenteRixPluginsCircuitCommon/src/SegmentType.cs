/*
 * Lists the two circuit segment kinds, corner and straight, each marked for data-contract
 * serialization with a description.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace ZenteRix.Plugins.Circuit.Common;

[DataContract]
[TypeConverter(typeof(EnumDescriptionTypeConverter))]
public enum SegmentType
{
    [Description("Corner")]
    [EnumMember]
    Corner,

    [Description("Straight")]
    [EnumMember]
    Straight,
}
