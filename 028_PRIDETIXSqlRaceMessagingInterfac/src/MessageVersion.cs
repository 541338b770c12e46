/*
 * Numbered message format versions; VersionN equals N, from 0 through 29, so (ushort)Version12
 * writes 12. The underlying type is int, but DataMessage stores versions as ushort, and every
 * member fits that range.
 */
namespace PRIDETIX.SqlRace.Messaging.Interface
{
    internal enum MessageVersion
    {
        Version0 = 0,

        Version1,

        Version2,

        Version3,

        Version4,

        Version5,

        Version6,

        Version7,

        Version8,

        Version9,

        Version10,

        Version11,

        Version12,
        
        Version13,

        Version14,

        Version15,

        Version16,

        Version17,

        Version18,

        Version19,

        Version20,

        Version21,

        Version22,

        Version23,

        Version24,

        Version25,

        Version26,

        Version27,

        Version28,

        Version29,
    }
}
