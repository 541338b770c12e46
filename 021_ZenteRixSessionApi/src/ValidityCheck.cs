/*
 * Static checks applied before a parameter or conversion is accepted into session state. Each
 * method either throws or returns true, so a caller never sees false. The parameter check only
 * reads the two dictionaries passed in and never adds to them. It rejects a null parameter, an
 * identifier already in use, and a channel number that is already mapped to a channel that is not
 * equal to the new one.
 */
using System;
using System.Collections.Generic;

namespace ZenteRixSessionApi
{
    /// <summary>
    /// Shared checks performed on the state of the session builder between committed and uncommitted modes
    /// </summary>
    internal static class ValidityCheck
    {
        internal static bool ValidateParameter(Parameter parameter,
                                               IDictionary<string, Parameter> parametersByIdentifier,
                                               IDictionary<uint, Channel> channels)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException("parameter");
            }
            // Identifiers must be unique within the given dictionary, so a second parameter with
            // an existing identifier is rejected even when it is identical.
            if (parametersByIdentifier.ContainsKey(parameter.Identifier))
            {
                throw new ArgumentException("Parameter.Identifier = \"" + parameter.Identifier + "\" is already added", "parameter");
            }

            foreach (var pair in parameter.Channels)
            {
                uint channelNumber = pair.Key;
                Channel channel = pair.Value;
                // An existing channel number is accepted only when the stored channel equals the
                // new one, which lets several parameters share one channel.
                if (channels.ContainsKey(channelNumber) && !channels[channelNumber].Equals(channel))
                {
                    throw new ArgumentException("Channel.id = " + channelNumber + " is already added with different properties");
                }
            }
            return true;
        }

        /// <summary>
        /// The conversion is dereferenced without a null check, so a null argument surfaces as
        /// NullReferenceException rather than ArgumentNullException.
        /// </summary>
        internal static bool ValidateConversion(Conversion conversion)
        {
            if (string.IsNullOrEmpty(conversion.Identifier))
            {
                throw new ArgumentNullException("conversion", "Conversion identifier can not be null or empty.");
            }
            // Units and format may be empty strings; only the identifier must be non-empty.
            if (conversion.Units == null)
            {
                throw new ArgumentNullException("conversion", "Conversion unit can not be null.");
            }
            if (conversion.Format == null)
            {
                throw new ArgumentNullException("conversion", "Conversion format can not be null.");
            }
            return true;
        }
    }
}
