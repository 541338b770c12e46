/*
 * COM-visible value held as a string with the name of its type.
 */
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "43B3A94C-74A9-4B66-B2FD-45CFC80862DF" )]
    public interface IValue
    {
        /// <summary>
        /// Data is text, so turning it back into its type is left to the reader.
        /// </summary>
        string Data
        {
            get;
            set;
        }

        string TypeAssemblyQualifiedName
        {
            get;
            set;
        }
    }
}
