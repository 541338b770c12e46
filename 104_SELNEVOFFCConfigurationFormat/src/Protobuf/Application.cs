/*
 * Defines two protobuf messages for a configuration format: Application, with an application's
 * description, identifier, version, comms path, owner and RDA support value, and ParameterGroup,
 * with a group's index, names, RecordRef lists of child groups and parameters, an optional
 * ScrollRegion and a count. Each class reads tags from a ParseContext into its fields in
 * InternalMergeFrom and writes non-default fields back in InternalWriteTo. CalculateSize must add
 * up exactly the bytes the writer emits. Fields at their default are skipped on the wire, so
 * default and absent read back the same. Unrecognised tags are kept in _unknownFields and written
 * out again.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace SELNEVO.FFC.Configuration.Format.Protobuf {

#region Messages
/// <summary>
/// Describes an application: its identifier, version, comms path, owner and RDA support.
/// </summary>
public sealed class Application : pb::IMessage<Application>, pb::IBufferMessage {
  /// <summary>
  /// One shared parser per type; its factory builds an empty Application, which the parser then
  /// fills through MergeFrom.
  /// </summary>
  private static readonly pb::MessageParser<Application> _parser = new pb::MessageParser<Application>(() => new Application());
  /// <summary>
  /// Holds fields read from input that this class has no case for; stays null until the first
  /// unknown tag arrives, and every write, size, equality and hash path checks it for null.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<Application> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 1 is this message's position in the file's descriptor; it must match the declaration
    // order in the schema or reflection will describe the wrong message.
    get { return global::SELNEVO.FFC.Configuration.Format.Protobuf.AtlasFFCReflection.Descriptor.MessageTypes[1]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public Application() {
  }

  /// <summary>
  /// Copy constructor behind Clone; every field is scalar or string, so plain assignment gives an
  /// independent copy, and the unknown fields are cloned separately.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public Application(Application other) : this() {
    description_ = other.description_;
    hasApplicationId_ = other.hasApplicationId_;
    applicationId_ = other.applicationId_;
    hasApplicationVersion_ = other.hasApplicationVersion_;
    applicationVersion_ = other.applicationVersion_;
    hasApplicationCommsPath_ = other.hasApplicationCommsPath_;
    applicationCommsPath_ = other.applicationCommsPath_;
    ownerId_ = other.ownerId_;
    rdaSupport_ = other.rdaSupport_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public Application Clone() {
    return new Application(this);
  }

  /// <summary>Field number for the "description" field.</summary>
  public const int DescriptionFieldNumber = 1;
  /// <summary>
  /// Starts as an empty string, not null; the getters of this class are never null because the
  /// setter rejects null through CheckNotNull.
  /// </summary>
  private string description_ = "";
  /// <summary>
  /// Optional. A friendly description.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string Description {
    get { return description_; }
    set {
      description_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "has_application_id" field.</summary>
  public const int HasApplicationIdFieldNumber = 2;
  /// <summary>
  /// Presence flag kept as its own field and never tied to ApplicationId by this class; setting one
  /// does not change the other, and a caller must keep them consistent.
  /// </summary>
  private bool hasApplicationId_;
  /// <summary>
  /// A bit indicating whether or not the ApplicationId is set.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasApplicationId {
    get { return hasApplicationId_; }
    set {
      hasApplicationId_ = value;
    }
  }

  /// <summary>Field number for the "application_id" field.</summary>
  public const int ApplicationIdFieldNumber = 3;
  /// <summary>
  /// Unsigned 32-bit, so a value of 0 is indistinguishable on the wire from not set;
  /// HasApplicationId carries that distinction instead.
  /// </summary>
  private uint applicationId_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint ApplicationId {
    get { return applicationId_; }
    set {
      applicationId_ = value;
    }
  }

  /// <summary>Field number for the "has_application_version" field.</summary>
  public const int HasApplicationVersionFieldNumber = 5;
  /// <summary>
  /// Field number 5 follows owner_id at 4, so on the wire this flag comes after OwnerId.
  /// </summary>
  private bool hasApplicationVersion_;
  /// <summary>
  /// A bit indicating whether or not the ApplicationVersion is set.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasApplicationVersion {
    get { return hasApplicationVersion_; }
    set {
      hasApplicationVersion_ = value;
    }
  }

  /// <summary>Field number for the "application_version" field.</summary>
  public const int ApplicationVersionFieldNumber = 6;
  private uint applicationVersion_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public uint ApplicationVersion {
    get { return applicationVersion_; }
    set {
      applicationVersion_ = value;
    }
  }

  /// <summary>Field number for the "has_application_comms_path" field.</summary>
  public const int HasApplicationCommsPathFieldNumber = 7;
  private bool hasApplicationCommsPath_;
  /// <summary>
  /// A bit indicating whether or not the ApplicationCommsPath is set.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool HasApplicationCommsPath {
    get { return hasApplicationCommsPath_; }
    set {
      hasApplicationCommsPath_ = value;
    }
  }

  /// <summary>Field number for the "application_comms_path" field.</summary>
  public const int ApplicationCommsPathFieldNumber = 8;
  private string applicationCommsPath_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string ApplicationCommsPath {
    get { return applicationCommsPath_; }
    set {
      applicationCommsPath_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "owner_id" field.</summary>
  public const int OwnerIdFieldNumber = 4;
  /// <summary>
  /// Field number 4 sits between the identifier fields and the version fields, which is why the
  /// writer and reader handle OwnerId between tags 24 and 40.
  /// </summary>
  private long ownerId_;
  /// <summary>
  /// The owner ID.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long OwnerId {
    get { return ownerId_; }
    set {
      ownerId_ = value;
    }
  }

  /// <summary>Field number for the "rda_support" field.</summary>
  public const int RdaSupportFieldNumber = 9;
  /// <summary>
  /// Defaults to Supported instead of the enum's zero-valued member; every skip test in this class
  /// compares against Supported, so that value is the one treated as absent.
  /// </summary>
  private global::SELNEVO.FFC.Configuration.Format.Protobuf.RdaSupport rdaSupport_ = global::SELNEVO.FFC.Configuration.Format.Protobuf.RdaSupport.Supported;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::SELNEVO.FFC.Configuration.Format.Protobuf.RdaSupport RdaSupport {
    get { return rdaSupport_; }
    set {
      rdaSupport_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as Application);
  }

  /// <summary>
  /// Compares every field, including each presence flag on its own, so two messages with the same
  /// ApplicationId but different HasApplicationId are not equal; unknown fields take part as well.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(Application other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (Description != other.Description) return false;
    if (HasApplicationId != other.HasApplicationId) return false;
    if (ApplicationId != other.ApplicationId) return false;
    if (HasApplicationVersion != other.HasApplicationVersion) return false;
    if (ApplicationVersion != other.ApplicationVersion) return false;
    if (HasApplicationCommsPath != other.HasApplicationCommsPath) return false;
    if (ApplicationCommsPath != other.ApplicationCommsPath) return false;
    if (OwnerId != other.OwnerId) return false;
    if (RdaSupport != other.RdaSupport) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  /// <summary>
  /// Starts at 1 and XORs in only non-default fields, matching what the writer emits, so equal
  /// messages give equal hashes; as an example, an Application with only OwnerId set to 5 hashes to
  /// 1 ^ 5L.GetHashCode().
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    int hash = 1;
    if (Description.Length != 0) hash ^= Description.GetHashCode();
    if (HasApplicationId != false) hash ^= HasApplicationId.GetHashCode();
    if (ApplicationId != 0) hash ^= ApplicationId.GetHashCode();
    if (HasApplicationVersion != false) hash ^= HasApplicationVersion.GetHashCode();
    if (ApplicationVersion != 0) hash ^= ApplicationVersion.GetHashCode();
    if (HasApplicationCommsPath != false) hash ^= HasApplicationCommsPath.GetHashCode();
    if (ApplicationCommsPath.Length != 0) hash ^= ApplicationCommsPath.GetHashCode();
    if (OwnerId != 0L) hash ^= OwnerId.GetHashCode();
    if (RdaSupport != global::SELNEVO.FFC.Configuration.Format.Protobuf.RdaSupport.Supported) hash ^= RdaSupport.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    // Produces the JSON diagnostic form of the message, for logging and debugging.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    // Hands off to the buffer-based writer below, which does the actual field encoding.
    output.WriteRawMessage(this);
  }
  /// <summary>
  /// Each tag is field number times 8 plus wire type: Description is field 1 length-delimited,
  /// 1*8+2 = 10; HasApplicationId is field 2 varint, 2*8+0 = 16. Fields are emitted in ascending
  /// field number, which is why OwnerId (4) is written before HasApplicationVersion (5).
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    if (Description.Length != 0) {
      output.WriteRawTag(10);
      output.WriteString(Description);
    }
    if (HasApplicationId != false) {
      output.WriteRawTag(16);
      output.WriteBool(HasApplicationId);
    }
    // A set HasApplicationId with ApplicationId 0 writes only the flag; the reader then leaves
    // ApplicationId at 0, which gives the same pair back.
    if (ApplicationId != 0) {
      output.WriteRawTag(24);
      output.WriteUInt32(ApplicationId);
    }
    if (OwnerId != 0L) {
      output.WriteRawTag(32);
      output.WriteInt64(OwnerId);
    }
    if (HasApplicationVersion != false) {
      output.WriteRawTag(40);
      output.WriteBool(HasApplicationVersion);
    }
    if (ApplicationVersion != 0) {
      output.WriteRawTag(48);
      output.WriteUInt32(ApplicationVersion);
    }
    if (HasApplicationCommsPath != false) {
      output.WriteRawTag(56);
      output.WriteBool(HasApplicationCommsPath);
    }
    if (ApplicationCommsPath.Length != 0) {
      output.WriteRawTag(66);
      output.WriteString(ApplicationCommsPath);
    }
    // Supported is the default and is never written. A reader that sees no field 9 leaves RdaSupport
    // at Supported, which gives the same value back.
    if (RdaSupport != global::SELNEVO.FFC.Configuration.Format.Protobuf.RdaSupport.Supported) {
      output.WriteRawTag(72);
      output.WriteEnum((int) RdaSupport);
    }
    // Unknown fields go last, after the known ones, so data this class could not interpret still
    // round-trips.
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  /// <summary>
  /// Each present field costs one tag byte plus its value size; every tag here is below 128 so a
  /// single varint byte suffices. Bool fields cost 1 + 1. The order differs from the writer but the
  /// total is the same sum.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    // As an example, Description "ab" with nothing else set gives 1 tag byte + 1 length byte + 2
    // data bytes = 4.
    int size = 0;
    if (Description.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Description);
    }
    if (HasApplicationId != false) {
      size += 1 + 1;
    }
    if (ApplicationId != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ApplicationId);
    }
    if (HasApplicationVersion != false) {
      size += 1 + 1;
    }
    if (ApplicationVersion != 0) {
      size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ApplicationVersion);
    }
    if (HasApplicationCommsPath != false) {
      size += 1 + 1;
    }
    if (ApplicationCommsPath.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(ApplicationCommsPath);
    }
    // ComputeInt64Size sizes a negative OwnerId as a ten-byte varint, since int64 is encoded
    // without zigzag.
    if (OwnerId != 0L) {
      size += 1 + pb::CodedOutputStream.ComputeInt64Size(OwnerId);
    }
    if (RdaSupport != global::SELNEVO.FFC.Configuration.Format.Protobuf.RdaSupport.Supported) {
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) RdaSupport);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  /// <summary>
  /// Copies only fields that are non-default in other, so merging never resets a set field back to
  /// its default; a false flag or a 0 in other leaves this message's value in place. A null other
  /// is ignored.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(Application other) {
    if (other == null) {
      return;
    }
    if (other.Description.Length != 0) {
      Description = other.Description;
    }
    if (other.HasApplicationId != false) {
      HasApplicationId = other.HasApplicationId;
    }
    if (other.ApplicationId != 0) {
      ApplicationId = other.ApplicationId;
    }
    if (other.HasApplicationVersion != false) {
      HasApplicationVersion = other.HasApplicationVersion;
    }
    if (other.ApplicationVersion != 0) {
      ApplicationVersion = other.ApplicationVersion;
    }
    if (other.HasApplicationCommsPath != false) {
      HasApplicationCommsPath = other.HasApplicationCommsPath;
    }
    if (other.ApplicationCommsPath.Length != 0) {
      ApplicationCommsPath = other.ApplicationCommsPath;
    }
    if (other.OwnerId != 0L) {
      OwnerId = other.OwnerId;
    }
    // An other at Supported is treated as unset, so merging cannot switch a non-Supported value
    // back to Supported.
    if (other.RdaSupport != global::SELNEVO.FFC.Configuration.Format.Protobuf.RdaSupport.Supported) {
      RdaSupport = other.RdaSupport;
    }
    // MergeFrom on the unknown-field sets combines both, creating the set if this message had
    // none.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    // Reads tags until the end of this message and merges them into the current fields, so calling
    // it on a filled message overlays the input on the existing values.
    input.ReadRawMessage(this);
  }
  /// <summary>
  /// ReadTag returns 0 at the end of the current message, which ends the loop. A repeated scalar
  /// tag overwrites the earlier value, so the last occurrence wins.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
    switch(tag) {
        // Any tag without a case, including a known field number sent with another wire type, is
        // stored as an unknown field instead of failing the parse.
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        case 10: {
          Description = input.ReadString();
          break;
        }
        case 16: {
          HasApplicationId = input.ReadBool();
          break;
        }
        case 24: {
          ApplicationId = input.ReadUInt32();
          break;
        }
        case 32: {
          OwnerId = input.ReadInt64();
          break;
        }
        case 40: {
          HasApplicationVersion = input.ReadBool();
          break;
        }
        case 48: {
          ApplicationVersion = input.ReadUInt32();
          break;
        }
        case 56: {
          HasApplicationCommsPath = input.ReadBool();
          break;
        }
        case 66: {
          ApplicationCommsPath = input.ReadString();
          break;
        }
        // The integer read is cast straight to the enum, so a number with no named member is kept
        // as that number and written back unchanged.
        case 72: {
          rdaSupport_ = (global::SELNEVO.FFC.Configuration.Format.Protobuf.RdaSupport) input.ReadEnum();
          break;
        }
      }
    }
  }
}

/// <summary>
/// Describes a group of related parameters: which parameters and child groups constitute the group.
/// </summary>
public sealed class ParameterGroup : pb::IMessage<ParameterGroup>, pb::IBufferMessage {
  /// <summary>
  /// One shared parser per type, building an empty ParameterGroup that the parser then fills.
  /// </summary>
  private static readonly pb::MessageParser<ParameterGroup> _parser = new pb::MessageParser<ParameterGroup>(() => new ParameterGroup());
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<ParameterGroup> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 2 is this message's position in the file's descriptor and must match the schema's
    // declaration order.
    get { return global::SELNEVO.FFC.Configuration.Format.Protobuf.AtlasFFCReflection.Descriptor.MessageTypes[2]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ParameterGroup() {
  }

  /// <summary>
  /// The two lists and the ScrollRegion are cloned so the copy does not share mutable objects with
  /// other; a missing ScrollRegion stays null.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ParameterGroup(ParameterGroup other) : this() {
    applicationGroupIndex_ = other.applicationGroupIndex_;
    identifier_ = other.identifier_;
    description_ = other.description_;
    childGroups_ = other.childGroups_.Clone();
    parameterRefs_ = other.parameterRefs_.Clone();
    childSubtreeGroups_ = other.childSubtreeGroups_ != null ? other.childSubtreeGroups_.Clone() : null;
    childSubtreeParametersCount_ = other.childSubtreeParametersCount_;
    isApplicationGroup_ = other.isApplicationGroup_;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ParameterGroup Clone() {
    return new ParameterGroup(this);
  }

  /// <summary>Field number for the "application_group_index" field.</summary>
  public const int ApplicationGroupIndexFieldNumber = 1;
  /// <summary>
  /// A group index of 0 is never written, so 0 and not set read back the same.
  /// </summary>
  private int applicationGroupIndex_;
  /// <summary>
  /// Optional. The group ordering when used in the application.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int ApplicationGroupIndex {
    get { return applicationGroupIndex_; }
    set {
      applicationGroupIndex_ = value;
    }
  }

  /// <summary>Field number for the "identifier" field.</summary>
  public const int IdentifierFieldNumber = 2;
  private string identifier_ = "";
  /// <summary>
  /// Optional. The identifier of the group.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string Identifier {
    get { return identifier_; }
    set {
      identifier_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "description" field.</summary>
  public const int DescriptionFieldNumber = 3;
  private string description_ = "";
  /// <summary>
  /// Optional. A friendly description of the parameter group.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string Description {
    get { return description_; }
    set {
      description_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "child_groups" field.</summary>
  public const int ChildGroupsFieldNumber = 4;
  /// <summary>
  /// Codec for the repeated child groups; 34 is field 4 with the length-delimited wire type, 4*8+2,
  /// and it must match the case label the reader uses.
  /// </summary>
  private static readonly pb::FieldCodec<global::SELNEVO.FFC.Protobuf.RecordRef> _repeated_childGroups_codec
      = pb::FieldCodec.ForMessage(34, global::SELNEVO.FFC.Protobuf.RecordRef.Parser);
  /// <summary>
  /// Readonly and created up front, so ChildGroups is never null; callers add to and remove from
  /// the list instead of replacing it.
  /// </summary>
  private readonly pbc::RepeatedField<global::SELNEVO.FFC.Protobuf.RecordRef> childGroups_ = new pbc::RepeatedField<global::SELNEVO.FFC.Protobuf.RecordRef>();
  /// <summary>
  /// The RecordRef message of the groups that are immediately under this group.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<global::SELNEVO.FFC.Protobuf.RecordRef> ChildGroups {
    get { return childGroups_; }
  }

  /// <summary>Field number for the "parameter_refs" field.</summary>
  public const int ParameterRefsFieldNumber = 5;
  /// <summary>
  /// Codec for the parameter references; 42 is field 5 length-delimited, 5*8+2.
  /// </summary>
  private static readonly pb::FieldCodec<global::SELNEVO.FFC.Protobuf.RecordRef> _repeated_parameterRefs_codec
      = pb::FieldCodec.ForMessage(42, global::SELNEVO.FFC.Protobuf.RecordRef.Parser);
  private readonly pbc::RepeatedField<global::SELNEVO.FFC.Protobuf.RecordRef> parameterRefs_ = new pbc::RepeatedField<global::SELNEVO.FFC.Protobuf.RecordRef>();
  /// <summary>
  /// The RecordRef message of the parameters that are in this group.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<global::SELNEVO.FFC.Protobuf.RecordRef> ParameterRefs {
    get { return parameterRefs_; }
  }

  /// <summary>Field number for the "child_subtree_groups" field.</summary>
  public const int ChildSubtreeGroupsFieldNumber = 6;
  /// <summary>
  /// Message-typed field where null means absent; the writer, size, hash and merge logic all test
  /// it for null.
  /// </summary>
  private global::SELNEVO.FFC.Protobuf.ScrollRegion childSubtreeGroups_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::SELNEVO.FFC.Protobuf.ScrollRegion ChildSubtreeGroups {
    get { return childSubtreeGroups_; }
    set {
      childSubtreeGroups_ = value;
    }
  }

  /// <summary>Field number for the "child_subtree_parameters_count" field.</summary>
  public const int ChildSubtreeParametersCountFieldNumber = 7;
  /// <summary>
  /// Stored and written as given; this class does not check it against ParameterRefs or
  /// ChildGroups.
  /// </summary>
  private int childSubtreeParametersCount_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int ChildSubtreeParametersCount {
    get { return childSubtreeParametersCount_; }
    set {
      childSubtreeParametersCount_ = value;
    }
  }

  /// <summary>Field number for the "is_application_group" field.</summary>
  public const int IsApplicationGroupFieldNumber = 8;
  private bool isApplicationGroup_;
  /// <summary>
  /// A bit indicating whether or not the group is an application group.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool IsApplicationGroup {
    get { return isApplicationGroup_; }
    set {
      isApplicationGroup_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as ParameterGroup);
  }

  /// <summary>
  /// Lists are compared element by element in order, so the same references in another order make
  /// the groups unequal; the ScrollRegion goes through object.Equals, which treats two nulls as
  /// equal.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(ParameterGroup other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (ApplicationGroupIndex != other.ApplicationGroupIndex) return false;
    if (Identifier != other.Identifier) return false;
    if (Description != other.Description) return false;
    if(!childGroups_.Equals(other.childGroups_)) return false;
    if(!parameterRefs_.Equals(other.parameterRefs_)) return false;
    if (!object.Equals(ChildSubtreeGroups, other.ChildSubtreeGroups)) return false;
    if (ChildSubtreeParametersCount != other.ChildSubtreeParametersCount) return false;
    if (IsApplicationGroup != other.IsApplicationGroup) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    int hash = 1;
    if (ApplicationGroupIndex != 0) hash ^= ApplicationGroupIndex.GetHashCode();
    if (Identifier.Length != 0) hash ^= Identifier.GetHashCode();
    if (Description.Length != 0) hash ^= Description.GetHashCode();
    // The lists are hashed even when empty, unlike the scalar fields, which are XORed in only when
    // set.
    hash ^= childGroups_.GetHashCode();
    hash ^= parameterRefs_.GetHashCode();
    if (childSubtreeGroups_ != null) hash ^= ChildSubtreeGroups.GetHashCode();
    if (ChildSubtreeParametersCount != 0) hash ^= ChildSubtreeParametersCount.GetHashCode();
    if (IsApplicationGroup != false) hash ^= IsApplicationGroup.GetHashCode();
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
  /// <summary>
  /// Scalars and strings are written only when non-default. Each list writes one tagged,
  /// length-prefixed entry per RecordRef through its codec, and nothing at all when empty.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
    if (ApplicationGroupIndex != 0) {
      output.WriteRawTag(8);
      output.WriteInt32(ApplicationGroupIndex);
    }
    if (Identifier.Length != 0) {
      output.WriteRawTag(18);
      output.WriteString(Identifier);
    }
    if (Description.Length != 0) {
      output.WriteRawTag(26);
      output.WriteString(Description);
    }
    childGroups_.WriteTo(ref output, _repeated_childGroups_codec);
    parameterRefs_.WriteTo(ref output, _repeated_parameterRefs_codec);
    // Tag 50 is field 6 length-delimited; WriteMessage adds the length prefix before the nested
    // bytes.
    if (childSubtreeGroups_ != null) {
      output.WriteRawTag(50);
      output.WriteMessage(ChildSubtreeGroups);
    }
    if (ChildSubtreeParametersCount != 0) {
      output.WriteRawTag(56);
      output.WriteInt32(ChildSubtreeParametersCount);
    }
    if (IsApplicationGroup != false) {
      output.WriteRawTag(64);
      output.WriteBool(IsApplicationGroup);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(ref output);
    }
  }

  /// <summary>
  /// Each list's CalculateSize adds a tag, a length and the body for each element, using the same
  /// codec as the writer so both agree on the byte count.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    int size = 0;
    if (ApplicationGroupIndex != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(ApplicationGroupIndex);
    }
    if (Identifier.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Identifier);
    }
    if (Description.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Description);
    }
    size += childGroups_.CalculateSize(_repeated_childGroups_codec);
    size += parameterRefs_.CalculateSize(_repeated_parameterRefs_codec);
    // One tag byte plus the length-prefixed size of the nested ScrollRegion.
    if (childSubtreeGroups_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(ChildSubtreeGroups);
    }
    if (ChildSubtreeParametersCount != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(ChildSubtreeParametersCount);
    }
    if (IsApplicationGroup != false) {
      size += 1 + 1;
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  /// <summary>
  /// Lists are appended, not replaced, so merging two groups with one child group each leaves two
  /// child groups. Scalars are copied only when non-default in other.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(ParameterGroup other) {
    if (other == null) {
      return;
    }
    if (other.ApplicationGroupIndex != 0) {
      ApplicationGroupIndex = other.ApplicationGroupIndex;
    }
    if (other.Identifier.Length != 0) {
      Identifier = other.Identifier;
    }
    if (other.Description.Length != 0) {
      Description = other.Description;
    }
    childGroups_.Add(other.childGroups_);
    parameterRefs_.Add(other.parameterRefs_);
    // The nested region is merged field by field, not replaced; one is created first if this group
    // had none.
    if (other.childSubtreeGroups_ != null) {
      if (childSubtreeGroups_ == null) {
        ChildSubtreeGroups = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
      }
      ChildSubtreeGroups.MergeFrom(other.ChildSubtreeGroups);
    }
    if (other.ChildSubtreeParametersCount != 0) {
      ChildSubtreeParametersCount = other.ChildSubtreeParametersCount;
    }
    if (other.IsApplicationGroup != false) {
      IsApplicationGroup = other.IsApplicationGroup;
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  /// <summary>
  /// Parses the input into this group, appending to the lists and merging into any existing
  /// ScrollRegion.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    input.ReadRawMessage(this);
  }
  /// <summary>
  /// The loop ends when ReadTag returns 0 at the end of this message; unknown tags fall to the
  /// default branch and are kept.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
    switch(tag) {
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
          break;
        case 8: {
          ApplicationGroupIndex = input.ReadInt32();
          break;
        }
        case 18: {
          Identifier = input.ReadString();
          break;
        }
        case 26: {
          Description = input.ReadString();
          break;
        }
        // Each occurrence of tag 34 adds one RecordRef, so entries accumulate in the order read.
        case 34: {
          childGroups_.AddEntriesFrom(ref input, _repeated_childGroups_codec);
          break;
        }
        case 42: {
          parameterRefs_.AddEntriesFrom(ref input, _repeated_parameterRefs_codec);
          break;
        }
        // Repeated occurrences of tag 50 merge into the same ScrollRegion instead of replacing it,
        // so later fields override earlier ones one by one.
        case 50: {
          if (childSubtreeGroups_ == null) {
            ChildSubtreeGroups = new global::SELNEVO.FFC.Protobuf.ScrollRegion();
          }
          input.ReadMessage(ChildSubtreeGroups);
          break;
        }
        case 56: {
          ChildSubtreeParametersCount = input.ReadInt32();
          break;
        }
        case 64: {
          IsApplicationGroup = input.ReadBool();
          break;
        }
      }
    }
  }
}

#endregion

}

#endregion Designer generated code
