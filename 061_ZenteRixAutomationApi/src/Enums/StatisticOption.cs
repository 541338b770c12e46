using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Enums
{
    /// <summary>
    /// Represents the main set of statistics that may be used with the API.
    /// </summary>
    [ComVisible( true )]
    [Guid( "7B70428E-D58B-425F-9C96-0492EF4A7C11" )]
    [Flags]
    public enum StatisticOption
    {
        /// <summary>
        /// All statistics for the specified bounds for the specified parameter.
        /// </summary>
        All                 = -1,
        /// <summary>
        /// None is a real bit (0x01), not zero, so All (-1, every bit set) also includes None.
        /// </summary>
        None                = 0x0001,
        /// <summary>
        /// Display Order ranks Min, Max, Mean, Delta and StandardDeviation for presentation; it
        /// does not follow the flag values.
        /// </summary>
        [Display( Order = 0x0001 )]
        Min                 = 0x0002,
        [Display( Order = 0x0002 )]
        Max                 = 0x0004,
        [Display( Order = 0x0003 )]
        Mean                = 0x0008,

        /// <summary>
        /// Starting value of the specified parameter.
        /// </summary>
        Start               = 0x0010,

        /// <summary>
        /// Ending value of the specified parameter.
        /// </summary>
        End                 = 0x0020,

        /// <summary>
        /// Net change of the specified parameter.
        /// </summary>
        Change              = 0x0040,

        /// <summary>
        /// Range of the specified parameter.
        /// </summary>
        Range               = 0x0080,
        /// <summary>
        /// Flags without a Display Order attribute are given no explicit rank.
        /// </summary>
        AbsoluteMean        = 0x0100,
        GeometricMean       = 0x0200,
        [Display( Order = 0x0005 )]
        StandardDeviation   = 0x0400,
        Slope               = 0x0800,
        SlopeIntercept      = 0x1000,
        SlopeRSquared       = 0x2000,
        /// <summary>
        /// Delta is ordered fourth, between Mean and StandardDeviation, although its bit is the
        /// highest.
        /// </summary>
        [Display( Order = 0x0004 )]
        Delta               = 0x4000
    }
}
