/*
 * COM-visible colour contract with four byte channels, each from 0 to 255, all readable and
 * writable.
 */
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "65314368-E839-4D56-8B8A-B6E6E3C7AD30" )]
    public interface IColor
    {
        /// <summary>
        /// Alpha is the opacity channel of the colour.
        /// </summary>
        byte Alpha
        {
            get;
            set;
        }

        byte Blue
        {
            get;
            set;
        }

        byte Green
        {
            get;
            set;
        }

        byte Red
        {
            get;
            set;
        }
    }
}
