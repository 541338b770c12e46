using System;

namespace ZenteRix.Automation.Api
{
    /// <summary>
    /// Specify the api contract for the service.
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface)]
    public sealed class AutomationServiceAttribute : Attribute
    {
        /// <summary>
        /// Create a new instance of the <see cref="AutomationServiceAttribute"/> class with the specified <paramref name="address"/>.
        /// </summary>
        /// <param name="address">
        /// The service HTTP/TCP endpoint.
        /// </param>
        public AutomationServiceAttribute(string address)
        {
            // Stored as given; the address is not checked or normalised here.
            Address = address;
        }

        /// <summary>
        /// Gets the service HTTP/TCP endpoint.
        /// </summary>
        public string Address { get; }
    }
}
