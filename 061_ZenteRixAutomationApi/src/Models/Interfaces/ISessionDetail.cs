/*
 * COM-visible name and value pair describing a session, with its type and assembly held as
 * strings.
 */
using System.Runtime.InteropServices;

namespace ZenteRix.Automation.Api.Models.Interfaces
{
    [ComVisible( true )]
    [Guid( "E66895F7-DE52-4B3D-86D6-A0E517AD3C0B" )]
    public interface ISessionDetail
    {
        string Assembly
        {
            get;
            set;
        }

        string Name
        {
            get;
            set;
        }

        string Type
        {
            get;
            set;
        }

        /// <summary>
        /// Value is a string, so reading it as its Type is left to the consumer.
        /// </summary>
        string Value
        {
            get;
            set;
        }
    }
}
