/*
 * Protobuf message holding a key id, an HMAC-SHA256 value as bytes, and timestamp, hostname and
 * software strings. Google.Protobuf drives it through the parser, the buffer-based read and write
 * methods, CalculateSize and MergeFrom. Fields still at their empty default are neither written
 * nor hashed. Unrecognised tags read from input are kept in _unknownFields, so they are written
 * back out and count toward equality.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace SELNEVO.FFC.Protobuf {
#region Messages
[global::System.Diagnostics.DebuggerNonUserCodeAttribute]
public sealed partial class SignatureOptions : pb::IMessage<SignatureOptions>
    , pb::IBufferMessage
 {
  /// <summary>
  /// The factory gives each parse a fresh, empty instance.
  /// </summary>
  private static readonly pb::MessageParser<SignatureOptions> _parser = new pb::MessageParser<SignatureOptions>(() => new SignatureOptions());
  /// <summary>
  /// Stays null until an unrecognised tag is read or merged in. Every use below checks for null
  /// first.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<SignatureOptions> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // The descriptor is found by position in the FFC schema's message list, so it depends on the
    // order of messages in that schema.
    get { return global::SELNEVO.FFC.Protobuf.FFCReflection.Descriptor.MessageTypes[11]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public SignatureOptions() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public SignatureOptions(SignatureOptions other) : this() {
    keyId_ = other.keyId_;
    hmacSha256_ = other.hmacSha256_;
    timestamp_ = other.timestamp_;
    hostname_ = other.hostname_;
    software_ = other.software_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public SignatureOptions Clone() {
    return new SignatureOptions(this);
  }

  /// <summary>Field number for the "KeyId" field.</summary>
  public const int KeyIdFieldNumber = 1;
  /// <summary>
  /// The field starts as an empty string and the setter rejects null, so it is never null. That is
  /// what lets Length be read without a null check below.
  /// </summary>
  private string keyId_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string KeyId {
    get { return keyId_; }
    set {
      keyId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "HmacSha256" field.</summary>
  public const int HmacSha256FieldNumber = 2;
  /// <summary>
  /// Bytes default to ByteString.Empty and the setter refuses null, just as for the strings.
  /// </summary>
  private pb::ByteString hmacSha256_ = pb::ByteString.Empty;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pb::ByteString HmacSha256 {
    get { return hmacSha256_; }
    set {
      hmacSha256_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "Timestamp" field.</summary>
  public const int TimestampFieldNumber = 3;
  private string timestamp_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string Timestamp {
    get { return timestamp_; }
    set {
      timestamp_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "Hostname" field.</summary>
  public const int HostnameFieldNumber = 4;
  private string hostname_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string Hostname {
    get { return hostname_; }
    set {
      hostname_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "Software" field.</summary>
  public const int SoftwareFieldNumber = 5;
  private string software_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string Software {
    get { return software_; }
    set {
      software_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as SignatureOptions);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(SignatureOptions other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // The fields are compared by value. ByteString's operators compare content, not references.
    if (KeyId != other.KeyId) return false;
    if (HmacSha256 != other.HmacSha256) return false;
    if (Timestamp != other.Timestamp) return false;
    if (Hostname != other.Hostname) return false;
    if (Software != other.Software) return false;
    // The static object.Equals treats two null unknown-field sets as equal.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    // Fields at their default are skipped, so an unset message and one with all fields empty hash
    // the same.
    int hash = 1;
    if (KeyId.Length != 0) hash ^= KeyId.GetHashCode();
    if (HmacSha256.Length != 0) hash ^= HmacSha256.GetHashCode();
    if (Timestamp.Length != 0) hash ^= Timestamp.GetHashCode();
    if (Hostname.Length != 0) hash ^= Hostname.GetHashCode();
    if (Software.Length != 0) hash ^= Software.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    output.WriteRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    if (KeyId.Length != 0) {
      // Each tag is the field number shifted left three bits plus wire type 2 (length-delimited).
      // For example, field 1 gives 10, field 2 gives 18 and field 5 gives 42.
      output.WriteRawTag(10);
      output.WriteString(KeyId);
    }
    if (HmacSha256.Length != 0) {
      output.WriteRawTag(18);
      output.WriteBytes(HmacSha256);
    }
    if (Timestamp.Length != 0) {
      output.WriteRawTag(26);
      output.WriteString(Timestamp);
    }
    if (Hostname.Length != 0) {
      output.WriteRawTag(34);
      output.WriteString(Hostname);
    }
    if (Software.Length != 0) {
      output.WriteRawTag(42);
      output.WriteString(Software);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    if (KeyId.Length != 0) {
      // Each tag is under 128, so it takes one varint byte. ComputeStringSize adds the length
      // prefix and the UTF-8 payload.
      size += 1 + pb::CodedOutputStream.ComputeStringSize(KeyId);
    }
    if (HmacSha256.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeBytesSize(HmacSha256);
    }
    if (Timestamp.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Timestamp);
    }
    if (Hostname.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Hostname);
    }
    if (Software.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Software);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(SignatureOptions other) {
    // A null source is ignored. Only non-empty fields of the source overwrite this message, so an
    // empty field in the source leaves the current value as it is.
    if (other == null) {
      return;
    }
    if (other.KeyId.Length != 0) {
      KeyId = other.KeyId;
    }
    if (other.HmacSha256.Length != 0) {
      HmacSha256 = other.HmacSha256;
    }
    if (other.Timestamp.Length != 0) {
      Timestamp = other.Timestamp;
    }
    if (other.Hostname.Length != 0) {
      Hostname = other.Hostname;
    }
    if (other.Software.Length != 0) {
      Software = other.Software;
    }
    // Unknown fields from both messages are combined rather than replaced.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    // ReadRawMessage hands the parse to InternalMergeFrom below.
    input.ReadRawMessage(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    // ReadTag returns 0 at the end of the input. A field that appears twice keeps the later value
    // because each case simply assigns.
    while ((tag = input.ReadTag()) != 0) {
    switch(tag) {
        default:
          // Unrecognised tags are stored here, not dropped, so they survive a later WriteTo.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        case 10: {
          KeyId = input.ReadString();
          break;
        }
        case 18: {
          HmacSha256 = input.ReadBytes();
          break;
        }
        case 26: {
          Timestamp = input.ReadString();
          break;
        }
        case 34: {
          Hostname = input.ReadString();
          break;
        }
        case 42: {
          Software = input.ReadString();
          break;
        }
      }
    }
  }

}

#endregion
}
#endregion
#pragma warning restore 1591, 0612, 3021
