/*
 * Y-scale modes for a display parameter as plain values, not flags, so one mode applies at a time.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Enums
{
    [ComVisible( true )]
    [Guid( "5A42AA5E-E17C-4FD7-BFB6-110082DFEC65" )]
    public enum ParameterYScaleMode
    {
        [Description( "Off" )]
        Off     = 0,
        [Description( "Auto" )]
        Auto    = 1,
        [Description( "Left" )]
        Left    = 2,
        [Description( "Right" )]
        Right   = 3,
        /// <summary>
        /// Automatic, Display and Distribution carry no Description attribute, so reading one
        /// yields nothing for these three.
        /// </summary>
        Automatic = 4,
        Display = 5,
        Distribution = 6
    }
}
