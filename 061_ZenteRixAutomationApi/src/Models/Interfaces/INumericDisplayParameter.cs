/*
 * COM-visible reading of a numeric display parameter, holding both the raw value and its formatted
 * text.
 */
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "8D7C6332-38E5-425B-905D-1AA25FA75A7A" )]
    public interface INumericDisplayParameter
    {
        /// <summary>
        /// Settable apart from Value, so nothing here keeps the text and the number in step.
        /// </summary>
        string FormattedValue
        {
            get;
            set;
        }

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

        string Units
        {
            get;
            set;
        }

        double Value
        {
            get;
            set;
        }
    }
}
