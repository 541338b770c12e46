/*
 * Parameter contract with identifier, conversion function, channels, qualified identifier bytes
 * and a settable BitMasker.
 */
using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces
{
    internal interface IParameter
    {
        string Identifier { get; }
        ConversionBase ConversionFunction { get; }
        /// <summary>
        /// Fully qualified because this namespace declares its own, different IChannel.
        /// </summary>
        List<PRIDETIX.SqlRace.Domain.IChannel> Channels { get; }
        byte[] QualifiedParameterIdentifier { get; }
        BitMasker BitMasker { get; set; }
    }
}
