using System.ComponentModel;
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Enums
{
    /// <summary>Represents the various "sample modes" for a channel.</summary>
    [ComVisible( true )]
    [Guid( "017293F9-331D-4891-8BE1-1F34EA79E10B" )]
    public enum SampleMode
    {
        /// <summary>First value.</summary>
        [Description( "First Value" )]
        FirstValue          = 0,
        /// <summary>Smallest value in the bin.</summary>
        [Description( "Minimum" )]
        Minimum             = 1,
        /// <summary>Largest value in the bin.</summary>
        [Description( "Maximum" )]
        Maximum             = 2,
        /// <summary>Mean of the bin.</summary>
        [Description( "Mean" )]
        Mean                = 3,
        /// <summary>Smallest then largest.</summary>
        [Description( "Minimum To Maximum" )]
        MinimumToMaximum    = 4,
        /// <summary>Largest then smallest.</summary>
        [Description( "Maximum To Minimum" )]
        MaximumToMinimum    = 5,
        Auto = 6,
        Raw = 7,
        Filtered = 8,
        Resampled = 9,
        Hybrid = 10
    }
}
