/*
 * Defines the enumerations that the configuration messages use for parameter kind, byte order,
 * remote data access support and function language. In each, the value 0 is the proto3 default, so
 * it is never written to the wire and reads back whenever the field is absent. OriginalName keeps
 * the schema name for text and JSON formatting.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace SELNEVO.FFC.Configuration.Format.Protobuf {

  #region Enums
  public enum ParameterType {
    [pbr::OriginalName("PARAMETER_TYPE_STANDARD")] Standard = 0,
    [pbr::OriginalName("PARAMETER_TYPE_VIRTUAL")] Virtual = 1,
  }

  public enum ByteOrder {
    [pbr::OriginalName("BYTE_ORDER_BIG_ENDIAN")] BigEndian = 0,
    [pbr::OriginalName("BYTE_ORDER_LITTLE_ENDIAN")] LittleEndian = 1,
    /// <summary>
    /// Undefined is 2 rather than 0, so a message that never set its byte order reads back as
    /// BigEndian, not Undefined.
    /// </summary>
    [pbr::OriginalName("BYTE_ORDER_UNDEFINED")] Undefined = 2,
  }

  public enum RdaSupport {
    [pbr::OriginalName("RDA_SUPPORT_SUPPORTED")] Supported = 0,
    [pbr::OriginalName("RDA_SUPPORT_NOT_SUPPORTED")] NotSupported = 1,
  }

  public enum FunctionLanguageType {
    [pbr::OriginalName("FUNCTION_LANGUAGE_TYPE_SFDL")] Sfdl = 0,
    [pbr::OriginalName("FUNCTION_LANGUAGE_TYPE_FDL_SHARP")] FdlSharp = 1,
    [pbr::OriginalName("FUNCTION_LANGUAGE_TYPE_FDL_SHARP_SCRIPT")] FdlSharpScript = 2,
    [pbr::OriginalName("FUNCTION_LANGUAGE_TYPE_C_SHARP")] CSharp = 3,
  }

  #endregion

}

#endregion Designer generated code
