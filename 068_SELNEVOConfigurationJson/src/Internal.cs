/*
 * Maps configuration enums to short JSON string tokens and back, and adds pull-style reading
 * helpers to Newtonsoft's JsonReader. JsonEnums pairs each writer with a reader over the same
 * token table, so a token produced by a Write method is accepted by the matching Read method; an
 * unmapped value or token raises JsonException. JsonReaderExtensions lets a caller walk an object
 * by calling ReadPropertyName in a loop and then one typed value reader per property. Each value
 * reader advances the reader itself, turns JSON null into a null result, and throws JsonException
 * naming the token and path when the input has another shape.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace SELNEVO.Configuration.Json {
    /// <summary>
    /// Token matching in the Read methods is a C# string switch, so it is ordinal and
    /// case-sensitive: "U8" or "High" is rejected. Each Write method throws for any enum value
    /// without a case, such as an integer cast to the enum type that names no member.
    /// </summary>
    internal static class JsonEnums {
        #region Serializers

        /// <summary>
        /// Returns one of nine fixed tokens; ReadDataType accepts exactly these nine and maps each
        /// back to the same member, so a value written and re-read comes back unchanged.
        /// </summary>
        internal static String WriteDataType( DataType type ) {
            switch ( type ) {
                case DataType.Unsigned8Bit:
                    return "u8";
                case DataType.Signed8Bit:
                    return "s8";
                case DataType.Unsigned16Bit:
                    return "u16";
                case DataType.Signed16Bit:
                    return "s16";
                case DataType.Unsigned32Bit:
                    return "u32";
                case DataType.Signed32Bit:
                    return "s32";
                case DataType.FloatingPoint32Bit:
                    return "f32";
                case DataType.Double64Bit:
                    return "f64";
                case DataType.TripleFloatingPoint32Bit:
                    return "3f32";
                default:
                    // Throwing JsonException rather than an argument exception lets callers handle
                    // an unwritable value through the same catch as malformed input.
                    throw new JsonException( String.Format( "No serialization for data type: {0}", type ) );
            }
        }

        /// <summary>
        /// The tokens mostly drop the member-name suffix, e.g. RowData is written as "row" and
        /// CanData as "can"; ReadChannelDataSource reverses this table entry for entry.
        /// </summary>
        internal static String WriteChannelDataSource( ChannelDataSource source ) {
            switch ( source ) {
                case ChannelDataSource.Periodic:
                    return "periodic";
                case ChannelDataSource.RowData:
                    return "row";
                case ChannelDataSource.Synchro:
                    return "synchro";
                case ChannelDataSource.SubSampledPeriodic:
                    return "subSampledPeriodic";
                case ChannelDataSource.EventData:
                    return "event";
                case ChannelDataSource.CanData:
                    return "can";
                case ChannelDataSource.Timestamped:
                    return "timestamped";
                default:
                    throw new JsonException( String.Format( "No serialization for channel data source: {0}", source ) );
            }
        }

        /// <summary>
        /// Lower-case priority names; ReadEventPriority accepts the same four tokens and nothing
        /// else.
        /// </summary>
        internal static String WriteEventPriority( EventPriority priority ) {
            switch ( priority ) {
                case EventPriority.High:
                    return "high";
                case EventPriority.Medium:
                    return "medium";
                case EventPriority.Low:
                    return "low";
                case EventPriority.Debug:
                    return "debug";
                default:
                    throw new JsonException( String.Format( "No serialization for event priority: {0}", priority ) );
            }
        }

        internal static String WriteParameterType( ParameterType type ) {
            switch ( type ) {
                case ParameterType.StandardParameter:
                    return "std";
                case ParameterType.VirtualParameter:
                    return "virt";
                default:
                    throw new JsonException( String.Format( "No serialization for parameter type: {0}", type ) );
            }
        }

        internal static String WriteByteOrder( ByteOrder byteOrder ) {
            switch ( byteOrder ) {
                case ByteOrder.BigEndian:
                    return "be";
                case ByteOrder.LittleEndian:
                    return "le";
                default:
                    throw new JsonException( String.Format( "No serialization for byte order: {0}", byteOrder ) );
            }
        }

        /// <summary>
        /// Sfdl is always written as "sfdl", although ReadFunctionLanguageType also accepts "fdl"
        /// for it, so a file that used "fdl" reads back with "sfdl" after a read and write round
        /// trip.
        /// </summary>
        internal static String WriteFunctionLanguageType( FunctionLanguageType lang ) {
            switch ( lang ) {
                case FunctionLanguageType.Sfdl:
                    return "sfdl";
                case FunctionLanguageType.FdlSharp:
                    return "fdl#";
                case FunctionLanguageType.FdlSharpScript:
                    return "fdl#Script";
                case FunctionLanguageType.CSharp:
                    return "C#";
                default:
                    throw new JsonException( String.Format( "No serialization for function language type: {0}", lang ) );
            }
        }

        internal static String WriteRdaSupport( RdaSupport support ) {
            switch ( support ) {
                case RdaSupport.Supported:
                    return "supported";
                case RdaSupport.NotSupported:
                    return "notSupported";
                default:
                    throw new JsonException( String.Format( "No serialization for rda support: {0}", support ) );
            }
        }

        #endregion

        #region Deserializers

        /// <summary>
        /// A null token matches no case in a string switch and reaches default, where concatenating
        /// null gives the message text ''.
        /// </summary>
        internal static DataType ReadDataType( String token ) {
            switch ( token ) {
                case "u8":
                    return DataType.Unsigned8Bit;
                case "s8":
                    return DataType.Signed8Bit;
                case "u16":
                    return DataType.Unsigned16Bit;
                case "s16":
                    return DataType.Signed16Bit;
                case "u32":
                    return DataType.Unsigned32Bit;
                case "s32":
                    return DataType.Signed32Bit;
                case "f32":
                    return DataType.FloatingPoint32Bit;
                case "f64":
                    return DataType.Double64Bit;
                case "3f32":
                    return DataType.TripleFloatingPoint32Bit;
                default:
                    throw new JsonException( "No deserialization for data type: '" + token + "'" );
            }
        }

        internal static ChannelDataSource ReadChannelDataSource( String token ) {
            switch ( token ) {
                case "periodic":
                    return ChannelDataSource.Periodic;
                case "row":
                    return ChannelDataSource.RowData;
                case "synchro":
                    return ChannelDataSource.Synchro;
                case "subSampledPeriodic":
                    return ChannelDataSource.SubSampledPeriodic;
                case "event":
                    return ChannelDataSource.EventData;
                case "can":
                    return ChannelDataSource.CanData;
                case "timestamped":
                    return ChannelDataSource.Timestamped;
                default:
                    throw new JsonException( "No deserialization for channel data source: '" + token + "'" );
            }
        }

        internal static EventPriority ReadEventPriority( String token ) {
            switch ( token ) {
                case "high":
                    return EventPriority.High;
                case "medium":
                    return EventPriority.Medium;
                case "low":
                    return EventPriority.Low;
                case "debug":
                    return EventPriority.Debug;
                default:
                    throw new JsonException( "No deserialization for event priority: '" + token + "'" );
            }
        }

        internal static ParameterType ReadParameterType( String token ) {
            switch ( token ) {
                case "std":
                    return ParameterType.StandardParameter;
                case "virt":
                    return ParameterType.VirtualParameter;
                default:
                    throw new JsonException( "No deserialization for parameter type: '" + token + "'" );
            }
        }

        /// <summary>
        /// Cases are in the opposite order to WriteByteOrder, but the pairs match: "le" to
        /// LittleEndian and "be" to BigEndian.
        /// </summary>
        internal static ByteOrder ReadByteOrder( String token ) {
            switch ( token ) {
                case "le":
                    return ByteOrder.LittleEndian;
                case "be":
                    return ByteOrder.BigEndian;
                default:
                    throw new JsonException( "No deserialization for byte order: '" + token + "'" );
            }
        }

        /// <summary>
        /// "fdl" and "sfdl" fall through to the same case, so both tokens yield Sfdl.
        /// </summary>
        internal static FunctionLanguageType ReadFunctionLanguageType( String token ) {
            switch ( token ) {
                case "sfdl":
                case "fdl":
                    return FunctionLanguageType.Sfdl;
                case "fdl#":
                    return FunctionLanguageType.FdlSharp;
                case "fdl#Script":
                    return FunctionLanguageType.FdlSharpScript;
                case "C#":
                    return FunctionLanguageType.CSharp;
                default:
                    throw new JsonException( "No deserialization for function language type: '" + token + "'" );
            }
        }

        internal static RdaSupport ReadRdaSupport( String token ) {
            switch ( token ) {
                case "supported":
                    return RdaSupport.Supported;
                case "notSupported":
                    return RdaSupport.NotSupported;
                default:
                    throw new JsonException( "No deserialization for rda support: '" + token + "'" );
            }
        }

        #endregion
    }

    internal static class JsonReaderExtensions {
        /// <summary>
        /// Declared to return a JsonException so call sites can write "throw
        /// reader.UnexpectedTokenException(...)" and the compiler treats the branch as ending, but
        /// the throw inside fires first. The message reads TokenType and Path at the reader's
        /// current position, i.e. the token that was just rejected.
        /// </summary>
        internal static JsonException UnexpectedTokenException( this JsonReader reader, JsonToken expected ) {
            throw new JsonException( String.Format( "Unexpected {0} at {1}; expected {2}", reader.TokenType, reader.Path, expected ) );
        }

        /// <summary>
        /// Two-choice form for places where either of two tokens is valid, such as a property name
        /// or the end of an object.
        /// </summary>
        internal static JsonException UnexpectedTokenException( this JsonReader reader, JsonToken expected1, JsonToken expected2 ) {
            throw new JsonException( String.Format( "Unexpected {0} at {1}; expected {2} or {3}", reader.TokenType, reader.Path, expected1, expected2 ) );
        }

        /// <summary>
        /// Reads property name token(s), stopping when a property name is found, or at the end of the current object.
        /// </summary>
        internal static bool ReadPropertyName( this JsonReader reader, out String propertyName ) {
            // Every branch of the switch returns or throws, so the loop body runs at most once;
            // the while only separates a token from end of input. A Comment token from the text
            // reader is not skipped and hits default. Typical use: while
            // (reader.ReadPropertyName(out name)) { switch on name, then call one value reader }.
            while ( reader.Read() ) {
                switch ( reader.TokenType ) {
                case JsonToken.PropertyName:
                    propertyName = (String) reader.Value;
                    return true;

                // The reader is left on EndObject, so when the caller's loop stops, the object has
                // been fully consumed and the caller can return to its parent.
                case JsonToken.EndObject:
                    propertyName = null;
                    return false;

                default:
                    throw reader.UnexpectedTokenException( JsonToken.PropertyName, JsonToken.EndObject );
                }
            }
            // Read() returned false, meaning the input ended before the current object was closed.
            throw new JsonException( "Unexpected EOF while reading the next property name" );
        }

        /// <summary>
        /// Read an integer, nullable, value.
        /// Expects to be input with a Read() token in the 'Integer' state.
        /// Returns the value, or 'null'. Should complete the parsing of all
        /// sub-elements.
        /// </summary>
        internal static int? ReadIntValue( this JsonReader reader ) {
            // && binds tighter than ||, so this reads "no token, or a token that is neither
            // Integer nor Null". If Read() fails, short-circuiting skips the type checks and the
            // error reports whatever token the reader last held.
            if ( !reader.Read() || reader.TokenType != JsonToken.Integer && reader.TokenType != JsonToken.Null ) {
                throw reader.UnexpectedTokenException( JsonToken.Integer );
            }
            if ( reader.TokenType == JsonToken.Null ) {
                return null;
            }
            object value = reader.Value;
            // The text reader usually boxes integers as long; the int branch covers readers that
            // yield int. Integers beyond the long range arrive as BigInteger and reach the final
            // throw.
            if ( value is int ) {
                return (int) value;
            }
            if ( value is long ) {
                // In the default unchecked context the cast keeps the low 32 bits, so 3000000000
                // comes back as -1294967296.
                return (int) (long) value;
            }
            throw new JsonException( String.Format( "Unexpected value '{0}' at {1}; could not convert to int", value, reader.Path ) );
        }

        /// <summary>
        /// Read an unsigned integer, nullable, value.
        /// Expects to be input with a Read() token in the 'Integer' state.
        /// Returns the value, or 'null'. Should complete the parsing of all
        /// sub-elements.
        /// </summary>
        internal static uint? ReadUIntValue( this JsonReader reader ) {
            if ( !reader.Read() || reader.TokenType != JsonToken.Integer && reader.TokenType != JsonToken.Null ) {
                throw reader.UnexpectedTokenException( JsonToken.Integer );
            }
            if ( reader.TokenType == JsonToken.Null ) {
                return null;
            }
            object value = reader.Value;
            if ( value is int ) {
                // Under default unchecked arithmetic a negative JSON integer wraps: -1 becomes
                // 4294967295.
                return (UInt32) (int) value;
            }
            if ( value is long ) {
                // Only the low 32 bits survive, so 4294967296 reads as 0 and 4294967297 as 1.
                return (uint) (long) value;
            }
            throw new JsonException( String.Format( "Unexpected value '{0}' at {1}; could not convert to uint", value, reader.Path ) );
        }

        /// <summary>
        /// Read an unsigned integer array, nullable.
        /// Expects to be input with a Read() token in the 'StartArray' state.
        /// Returns the array, or 'null'. Should complete the parsing of all
        /// sub-elements.
        /// </summary>
        internal static List<uint> ReadUIntArray(this JsonReader reader) {
            // A JSON null yields null, while [] yields an empty list, so callers can tell an
            // absent array from an empty one.
            if (!reader.Read() || reader.TokenType != JsonToken.StartArray && reader.TokenType != JsonToken.Null)
            {
                throw reader.UnexpectedTokenException(JsonToken.StartArray);
            }
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            var result = new List<UInt32>();
            // Elements are taken while they are integers; the first other token ends the loop. For
            // [1, 2] the loop adds 1 and 2 and stops on EndArray. For [1, "x"] it stops on the
            // String, and the check below throws. If input ends, Read() is false, TokenType stays
            // Integer, and the check also throws.
            while (reader.Read() && reader.TokenType == JsonToken.Integer)
            {
                object value = reader.Value;
                if (value is int)
                {
                    result.Add((UInt32)(int)value);
                }
                else if (value is long)
                {
                    // Same 32-bit wrap as ReadUIntValue, e.g. 4294967296 is added as 0.
                    result.Add((UInt32)(long)value);
                } else
                {
                    throw new JsonException(String.Format("Unexpected value '{0}' at {1}; could not convert to uint", value, reader.Path));
                }
            }
            // After a successful return the reader sits on EndArray, so the next ReadPropertyName
            // call continues with the following property.
            if (reader.TokenType != JsonToken.EndArray)
            {
                throw reader.UnexpectedTokenException(JsonToken.EndArray);
            }
            return result;
        }

        /// <summary>
        /// Read a long, nullable, value.
        /// Expects to be input with a Read() token in the 'Integer' state.
        /// Returns the value, or 'null'. Should complete the parsing of all
        /// sub-elements.
        /// </summary>
        internal static long? ReadLongValue(this JsonReader reader) {
            if (!reader.Read() || reader.TokenType != JsonToken.Integer && reader.TokenType != JsonToken.Null) {
                throw reader.UnexpectedTokenException(JsonToken.Integer);
            }
            if (reader.TokenType == JsonToken.Null) {
                return null;
            }
            object value = reader.Value;
            if (value is int) {
                // int widens to long without loss; both boxed integer types are accepted.
                return (int)value;
            }
            if (value is long) {
                return (long) value;
            }
            throw new JsonException(String.Format("Unexpected value '{0}' at {1}; could not convert to long", value, reader.Path));
        }
        /// <summary>
        /// Read a float, nullable, value.
        /// Expects to be input with a Read() token in the 'Float' or 'Integer' state.
        /// Returns the value, or 'null'. Should complete the parsing of all
        /// sub-elements.
        /// </summary>
        internal static double? ReadDoubleValue( this JsonReader reader ) {
            // Integer is accepted as well as Float so that a whole number such as 5 reads as 5.0,
            // although the error message names only Float as expected.
            if ( !reader.Read() || reader.TokenType != JsonToken.Integer && reader.TokenType != JsonToken.Float && reader.TokenType != JsonToken.Null ) {
                throw reader.UnexpectedTokenException( JsonToken.Float );
            }
            if ( reader.TokenType == JsonToken.Null ) {
                return null;
            }
            object value = reader.Value;
            if ( value is int ) {
                return (int)value;
            }
            if ( value is long ) {
                // long converts to double implicitly and can round above 2^53: 9007199254740993
                // becomes 9007199254740992.
                return (long)value;
            }
            // The text reader boxes floats as double by default; with FloatParseHandling.Decimal
            // they arrive as decimal and reach the throw below.
            if ( value is double ) {
                return (double) value;
            }
            throw new JsonException( String.Format( "Unexpected value '{0}' at {1}; could not convert to double", value, reader.Path ) );
        }

        /// <summary>
        /// Read a float array, nullable.
        /// Expects to be input with a Read() token in the 'StartArray' state.
        /// Returns the array, or 'null'. Should complete the parsing of all
        /// sub-elements.
        /// </summary>
        internal static List<double> ReadDoubleArray( this JsonReader reader ) {
            // As with ReadUIntArray, JSON null gives null and [] gives an empty list.
            if ( !reader.Read() || reader.TokenType != JsonToken.StartArray && reader.TokenType != JsonToken.Null ) {
                throw reader.UnexpectedTokenException( JsonToken.StartArray );
            }
            if ( reader.TokenType == JsonToken.Null ) {
                return null;
            }
            var result = new List<double>();
            // Integer and Float elements are mixed freely, so [1, 2.5] gives 1.0 and 2.5. A null
            // element ends the loop, and the EndArray check then throws, so [1, null] is rejected.
            while ( reader.Read() && ( reader.TokenType == JsonToken.Float || reader.TokenType == JsonToken.Integer) ) {
                object value = reader.Value;
                if ( value is int ) {
                    result.Add((int)value);
                } else if (value is long) {
                    result.Add((long)value);
                } else if (value is double) {
                    result.Add((double) value);
                }  else {
                    throw new JsonException( String.Format( "Unexpected value '{0}'; could not convert to double", value ) );
                }
            }
            if ( reader.TokenType != JsonToken.EndArray ) {
                throw reader.UnexpectedTokenException( JsonToken.EndArray );
            }
            return result;
        }

        /// <summary>
        /// Read a string value, nullable.
        /// Expects to be input with a Read() token in the 'String' state.
        /// Returns the value, or null for Json value null. Should complete the parsing of all
        /// sub-elements.
        /// </summary>
        internal static String ReadStringValue( this JsonReader reader ) {
            // No separate null branch is needed: for a Null token Value is null and the cast
            // returns null. Numbers and booleans are rejected instead of being turned into text.
            if ( !reader.Read() || reader.TokenType != JsonToken.String && reader.TokenType != JsonToken.Null ) {
                throw reader.UnexpectedTokenException( JsonToken.String );
            }
            return (String) reader.Value;
        }

        /// <summary>
        /// Read an array of strings, nullable.
        /// Expects to be input with a Read() token in the 'StartArray' state.
        /// Returns the value, or 'null'. Should complete the parsing of all
        /// sub-elements.
        /// </summary>
        internal static List<String> ReadStringArray( this JsonReader reader ) {
            // The outer null is reported as a null list, distinct from an empty array.
            if ( !reader.Read() || reader.TokenType != JsonToken.StartArray && reader.TokenType != JsonToken.Null ) {
                throw reader.UnexpectedTokenException( JsonToken.StartArray );
            }
            if ( reader.TokenType == JsonToken.Null ) {
                return null;
            }
            var result = new List<String>();
            // Unlike the numeric arrays, null elements are accepted and stored as null entries:
            // ["a", null] gives a two-item list whose second item is null.
            while ( reader.Read() && ( reader.TokenType == JsonToken.String || reader.TokenType == JsonToken.Null )) {
                result.Add( (String) reader.Value );
            }
            if ( reader.TokenType != JsonToken.EndArray ) {
                // Builds the same message UnexpectedTokenException would, but throws it directly;
                // any non-string, non-null element such as a number ends the loop and lands here.
                throw new JsonException( String.Format( "Unexpected {0} at {1}; expected {2}", reader.TokenType, reader.Path, JsonToken.EndArray ) );
            }
            return result;
        }
    }
}
