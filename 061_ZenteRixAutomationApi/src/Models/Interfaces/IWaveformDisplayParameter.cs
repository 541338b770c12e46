/*
 * COM-visible waveform reading of a parameter: an identifier, its units and an array of Value
 * entries.
 */
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "B729B6E6-53AD-41A0-B055-A07AD1DBA7BA" )]
    public interface IWaveformDisplayParameter
    {
        string Identifier
        {
            get;
            set;
        }

        string Units
        {
            get;
            set;
        }

        /// <summary>
        /// Each Value keeps its data as a string together with its type name.
        /// </summary>
        Value[] Values
        {
            get;
            set;
        }
    }
}
