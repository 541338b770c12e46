/*
 * COM-visible metadata for one property: its name, display text, category, read-only flag and
 * type.
 */
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "F3C12BF2-0226-4925-8741-F7E3504EEAB2" )]
    public interface IProperty
    {
        string Category
        {
            get;
            set;
        }

        string Description
        {
            get;
            set;
        }

        string DisplayName
        {
            get;
            set;
        }

        /// <summary>
        /// IsReadOnly is itself settable, so it only reports a flag and enforces nothing.
        /// </summary>
        bool IsReadOnly
        {
            get;
            set;
        }

        string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Holds the type as an assembly-qualified name string, not as a Type object.
        /// </summary>
        string TypeAssemblyQualifiedName
        {
            get;
            set;
        }
    }
}
