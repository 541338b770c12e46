/*
 * Helpers that wrap a Session into a StreamData whose SessionJson holds camel-cased JSON, and that
 * wrap one StreamData into a single-item StreamDataBurst.
 */
using System;
using SELNEVO.RTA.Model.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace SELNEVO.RTA.Model.Net.Stream
{
    public static class StreamDataExtensions
    {
        public static StreamData AsStreamData(this Session session)
        {
            if( session == null )
                throw new ArgumentNullException( nameof(session) );

            // Formatting.None keeps the JSON on one line with no indentation.
            var json = JsonConvert.SerializeObject( session, Formatting.None, JsonSettings );

            return new StreamData {SessionJson = json};
        }

        /// <summary>
        /// Creates a stream data burst from a single datum.
        /// </summary>
        public static StreamDataBurst AsBurst( this StreamData data )
        {
            // Data is a getter-only repeated field, so the collection initializer adds the item to
            // it.
            return new StreamDataBurst {Data = {data}};
        }

        /// <summary>
        /// CamelCaseNamingStrategy(false, false) leaves dictionary keys and explicitly named
        /// properties unchanged. StartTimestamp becomes "startTimestamp", but a Details key "Lap
        /// Number" stays as is.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new CamelCaseNamingStrategy( false, false ),
            },
            DateParseHandling = DateParseHandling.DateTimeOffset,
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
        };
    }
}
