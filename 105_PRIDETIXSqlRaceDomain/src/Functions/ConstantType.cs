/*
 * Two kinds of constant: Global is 0 and Session is 1.
 */
using System.CodeDom.Compiler;

namespace PRIDETIX.SqlRace.Domain.Functions
{
    public enum ConstantType
    {
        Global = 0,
        Session = 1,
    }
}
