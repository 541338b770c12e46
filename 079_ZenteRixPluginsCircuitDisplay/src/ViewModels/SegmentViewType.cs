/*
 * Three segment kinds, each marked EnumMember for data-contract serialisation and given a
 * Description attribute read through the attached type converter.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace ZenteRix.Plugins.CircuitDisplay.ViewModels
{
    /// <summary>
    ///     A segment type
    /// </summary>
    [DataContract]
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum SegmentViewType
    {
        [EnumMember]
        [Description("Corner")]
        Corner,

        [EnumMember]
        [Description("Straight")]
        Straight,
        
        /// <summary>
        /// Only here does the description text ("Main Straight") differ from the member name.
        /// </summary>
        [EnumMember]
        [Description("Main Straight")]
        MainStraight
    }
}
