/*
 * COM-visible definition of a parameter as shown in a display. It joins the parameter's identity
 * and format with display limits, warning limits, distribution bounds, frequency limits and a
 * Y-scale mode. Each range is a pair of doubles, and the interface sets no order between a pair's
 * ends.
 */
using System.Runtime.InteropServices;
using ZenteRix.Automation.Api.Enums;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "09A3E2A1-D505-4D57-AAC2-347DBF4B42F9" )]
    public interface IDisplayParameter
    {
        /// <summary>
        /// Bit masks are held as strings, so their parsing is left to whoever reads them.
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

        /// <summary>
        /// Upper display limit; DisplayMin below is its lower partner.
        /// </summary>
        double DisplayMax
        {
            get;
            set;
        }

        double DisplayMin
        {
            get;
            set;
        }

        /// <summary>
        /// DistributionBottom and DistributionTop bound the range used for distribution scaling.
        /// </summary>
        double DistributionBottom
        {
            get;
            set;
        }

        double DistributionTop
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

        double Frequency
        {
            get;
            set;
        }

        /// <summary>
        /// Identifier is a string, while InstanceIdentifier below is an ObjectId for one particular
        /// instance.
        /// </summary>
        string Identifier
        {
            get;
            set;
        }

        ObjectId InstanceIdentifier
        {
            get;
            set;
        }

        bool Interpolate
        {
            get;
            set;
        }

        /// <summary>
        /// MaximumFrequency and MinimumFrequency bound the sampling rate, separate from the single
        /// Frequency value above.
        /// </summary>
        double MaximumFrequency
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

        /// <summary>
        /// WarningMax and WarningMin form a warning band apart from the display limits.
        /// </summary>
        double WarningMax
        {
            get;
            set;
        }

        double WarningMin
        {
            get;
            set;
        }

        /// <summary>
        /// Takes exactly one ParameterYScaleMode value, since that enum is not flagged.
        /// </summary>
        ParameterYScaleMode YScale
        {
            get;
            set;
        }
    }
}
