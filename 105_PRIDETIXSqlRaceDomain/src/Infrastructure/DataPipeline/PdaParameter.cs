/*
 * Wraps a parameter description together with the channels that carry its data, for use by the
 * data pipeline. The public factories copy the identifier, conversion name and bit-masking
 * settings from a ParameterBase. They also attach a qualified identifier built from the channel
 * ids and keep a sorted copy of the channel list. The conversion itself is looked up through the
 * supplied delegate each time it is read.
 */
using PRIDETIX.SqlRace.Domain.Infrastructure.Collections;
using PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;

namespace PRIDETIX.SqlRace.Domain.Infrastructure.DataPipeline
{
    using IParameter = PRIDETIX.SqlRace.Domain.Infrastructure.Interfaces.IParameter;

    internal class PdaParameter : IParameter
    {
        private readonly List<IChannel> channels;
        private readonly string conversionFunctionName;

        private PdaParameter(string identifier, string conversionFunctionName, Func<string, ConversionBase> getConversion, IEnumerable<IChannel> channels)
        {
            Identifier = identifier;
            this.conversionFunctionName = conversionFunctionName;
            GetConversion = getConversion;
            // Sorts a copy of the incoming channels, so the caller's list keeps its own order.
            this.channels = new List<IChannel>(channels);
            this.channels.Sort(new ChannelComparer());
        }

        public string Identifier { get; private set; }
        /// <summary>
        /// Not cached: every read calls the delegate again with the stored conversion name.
        /// </summary>
        public ConversionBase ConversionFunction { get { return GetConversion(conversionFunctionName); } }
        private Func<string, ConversionBase> GetConversion { get; set; }
        public List<IChannel> Channels { get { return channels; } }
        public byte[] QualifiedParameterIdentifier { get; private set; }

        public BitMasker BitMasker { get; set; }

        public static IParameter CreatePdaParameter(ParameterBase parameter, List<IChannel> channels, Func<string, ConversionBase> getConversion)
        {
            // Built from the caller's list before the constructor sorts its copy, so the ids
            // appear in the caller's order, not the sorted order.
            var qualifiedParameterIdentifier = BuildIdentifier(channels);
            return CreatePdaParameter(parameter, channels, getConversion, qualifiedParameterIdentifier);
        }

        public static PdaParameter CreatePdaParameter(ParameterBase parameter, List<IChannel> channels, Func<string, ConversionBase> getConversion,
            byte[] qualifiedParameterIdentifier)

        {
            return new PdaParameter(parameter.Identifier, parameter.ConversionFunctionName, getConversion, channels)
            {
                QualifiedParameterIdentifier = qualifiedParameterIdentifier,
                BitMasker = new BitMasker(parameter.DataBitMask, parameter.ByteOrder, parameter.BitShift)
            };
        }

        public static byte[] BuildIdentifier(IEnumerable<IChannel> channels)
        {
            byte[] identifier; byte[] identifierSegment;

            using (var stream = new MemoryStream())
            {
                foreach (var channel in channels)
                {
                    // Takes four bytes per channel in the machine's byte order, so three channels
                    // give a 12-byte identifier and no channels give an empty array.
                    identifierSegment = BitConverter.GetBytes(channel.Id);
                    stream.Write(identifierSegment, 0, 4);
                }
                identifier = stream.ToArray();
            }
            return identifier;
        }
    }
}
