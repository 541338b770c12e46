/*
 * Json.NET converter that creates IConversion values, choosing the concrete type from each
 * object's "Type" string. Only an exact "rational" yields a RationalConversion; any other value
 * yields null, which the file-based ConfigurationProcess later rejects.
 */
namespace ZenteRix.Plugins.Recorders.Common.Configuration.File
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using ZenteRix.Plugins.Recorders.Common.Interface;

    internal sealed class ConversionConverter : JsonConverter
    {
        /// <summary>
        /// With CanWrite false Json.NET never calls WriteJson and serialises IConversion values
        /// itself.
        /// </summary>
        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(IConversion);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jsonObject = JObject.Load(reader);

            var typeString = jsonObject["Type"].Value<string>();

            if (typeString == "rational")
            {
                return jsonObject.ToObject<RationalConversion>();
            }
            return null;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
