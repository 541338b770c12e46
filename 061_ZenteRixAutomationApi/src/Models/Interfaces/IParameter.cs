/*
 * COM-visible definition of a parameter. It holds identity, text metadata, an index, a value range
 * and a frequency range, all read-write. Unlike IDisplayParameter it has no display, warning or
 * Y-scale settings.
 */
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "63B9208D-678B-4151-B579-389CA20A7D05" )]
    public interface IParameter
    {
        /// <summary>
        /// Bit masks are strings here as well, so the format is left to their consumers.
        /// </summary>
        string DataBitMask
        {
            get;
            set;
        }

        string DataSource
        {
            get;
            set;
        }

        string DataType
        {
            get;
            set;
        }

        string Description
        {
            get;
            set;
        }

        string ErrorBitMask
        {
            get;
            set;
        }

        string Format
        {
            get;
            set;
        }

        string Identifier
        {
            get;
            set;
        }

        /// <summary>
        /// An int index kept apart from Identifier and InstanceIdentifier; its ordering meaning is
        /// not declared here.
        /// </summary>
        int Index
        {
            get;
            set;
        }

        ObjectId InstanceIdentifier
        {
            get;
            set;
        }

        /// <summary>
        /// Maximum and Minimum form the value range, and the interface does not require Minimum to
        /// be at most Maximum.
        /// </summary>
        double Maximum
        {
            get;
            set;
        }

        /// <summary>
        /// MaximumFrequency and MinimumFrequency bound the sample rate in the same unchecked way.
        /// </summary>
        double MaximumFrequency
        {
            get;
            set;
        }

        double Minimum
        {
            get;
            set;
        }

        double MinimumFrequency
        {
            get;
            set;
        }

        string Name
        {
            get;
            set;
        }

        string Units
        {
            get;
            set;
        }
    }
}
