/*
 * Ten session types numbered 0 to 9, stored with Int16 as the underlying type.
 */
using System;

namespace PRIDETIX.SqlRace.Domain
{
    public enum SessionType : Int16
    {
        Type0 = 0,
        Type1 = 1,
        Type2 = 2,
        Type3 = 3,
        Type4 = 4,
        Type5 = 5,
        Type6 = 6,
        Type7 = 7,
        Type8 = 8,
        Type9 = 9
    }
}
