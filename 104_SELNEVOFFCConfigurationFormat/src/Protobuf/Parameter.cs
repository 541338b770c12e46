/*
 * Holds one parameter record and converts it to and from the protobuf binary format. The record
 * has an integer index, several strings, an enum type, a list of unsigned channel numbers, five
 * doubles, a byte-order enum, two masks and a shift, override flags with strings, and an optional
 * nested FunctionDef. Parsing goes through Parser or MergeFrom(CodedInputStream) into
 * InternalMergeFrom, which switches on each wire tag. Writing goes through WriteTo into
 * InternalWriteTo, and CalculateSize must predict exactly the bytes that InternalWriteTo emits. A
 * scalar field holding its default is skipped in writing, hashing and merging, while channels are
 * appended and FunctionDef is cloned, compared, written and merged recursively with the same
 * pattern.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace SELNEVO.FFC.Configuration.Format.Protobuf {

  #region Messages
  public sealed partial class Parameter : pb::IMessage<Parameter>, pb::IBufferMessage {
    /// <summary>
    /// One shared parser for all reads; its factory gives each parse a fresh empty Parameter to
    /// merge into.
    /// </summary>
    private static readonly pb::MessageParser<Parameter> _parser = new pb::MessageParser<Parameter>(() => new Parameter());
    /// <summary>
    /// Stays null until InternalMergeFrom meets a tag that no case handles; those fields are then
    /// kept here and written back after the known fields, so they survive a parse-then-write round
    /// trip.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>
    /// Each FieldNumber is the protobuf field number, and the wire tag is the number times 8 plus
    /// the wire type, so field 1 as a varint (type 0) gives the tag 8 used in InternalWriteTo and
    /// InternalMergeFrom.
    /// </summary>
    public const int ApplicationGroupIndexFieldNumber = 1;
    private int applicationGroupIndex_;

    public const int IdentifierFieldNumber = 2;
    private string identifier_ = "";

    public const int TypeFieldNumber = 3;
    /// <summary>
    /// Standard is the default, so it is the value that InternalWriteTo skips and that GetHashCode
    /// and MergeFrom compare against.
    /// </summary>
    private global::SELNEVO.FFC.Configuration.Format.Protobuf.ParameterType type_ = global::SELNEVO.FFC.Configuration.Format.Protobuf.ParameterType.Standard;

    public const int ChannelsFieldNumber = 4;
    /// <summary>
    /// Tag 34 is field 4 (4*8=32) plus wire type 2, so the codec writes all channels as one packed,
    /// length-prefixed block of varints.
    /// </summary>
    private static readonly pb::FieldCodec<uint> _repeated_channels_codec
        = pb::FieldCodec.ForUInt32(34);
    /// <summary>
    /// Readonly and replaced only in the copy constructor, so callers change the list in place
    /// through Channels.
    /// </summary>
    private readonly pbc::RepeatedField<uint> channels_ = new pbc::RepeatedField<uint>();

    public const int NameFieldNumber = 5;
    private string name_ = "";

    public const int DescriptionFieldNumber = 6;
    private string description_ = "";

    public const int MinimumValueFieldNumber = 7;
    private double minimumValue_;

    public const int MaximumValueFieldNumber = 8;
    private double maximumValue_;

    public const int WarningMinimumValueFieldNumber = 9;
    private double warningMinimumValue_;

    public const int WarningMaximumValueFieldNumber = 10;
    private double warningMaximumValue_;

    public const int ByteOrderFieldNumber = 11;
    /// <summary>
    /// BigEndian is the default here, so it is never written, and an absent field reads back as
    /// BigEndian.
    /// </summary>
    private global::SELNEVO.FFC.Configuration.Format.Protobuf.ByteOrder byteOrder_ = global::SELNEVO.FFC.Configuration.Format.Protobuf.ByteOrder.BigEndian;

    public const int ConversionNameFieldNumber = 12;
    private string conversionName_ = "";

    public const int DataBitMaskFieldNumber = 13;
    private uint dataBitMask_;

    public const int ErrorBitMaskFieldNumber = 14;
    private uint errorBitMask_;

    public const int BitShiftFieldNumber = 15;
    private int bitShift_;

    /// <summary>
    /// Field 16 is the first above 15, so its tag 16*8+1=129 needs two varint bytes; that is why
    /// fields 16 to 21 count a 2 byte tag in CalculateSize and write two raw tag bytes.
    /// </summary>
    public const int OffsetValueFieldNumber = 16;
    private double offsetValue_;

    public const int HasFormatOverrideFieldNumber = 17;
    private bool hasFormatOverride_;

    public const int FormatOverrideFieldNumber = 18;
    private string formatOverride_ = "";

    public const int HasUnitOverrideFieldNumber = 19;
    private bool hasUnitOverride_;

    public const int UnitOverrideFieldNumber = 20;
    private string unitOverride_ = "";

    public const int FunctionFieldNumber = 21;
    /// <summary>
    /// Unlike the scalar fields, this has a separate not-set state: null means absent and is
    /// neither written nor hashed.
    /// </summary>
    private global::SELNEVO.FFC.Configuration.Format.Protobuf.Parameter.Types.FunctionDef function_;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<Parameter> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Looks up the fourth message type of the file's reflection descriptor, so the index depends
      // on the declaration order in that descriptor.
      get { return global::SELNEVO.FFC.Configuration.Format.Protobuf.AtlasFFCReflection.Descriptor.MessageTypes[3]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Parameter() {
      // OnConstruction is a partial method; if it has no body the language removes the call, so
      // construction only sets the field initializers.
      OnConstruction();
    }

    partial void OnConstruction();

    /// <summary>
    /// Copies every field: strings are immutable and shared, while the channel list, the nested
    /// Function and the unknown fields are cloned so later edits to the copy do not reach the
    /// original.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Parameter(Parameter other) : this() {
      applicationGroupIndex_ = other.applicationGroupIndex_;
      identifier_ = other.identifier_;
      type_ = other.type_;
      channels_ = other.channels_.Clone();
      name_ = other.name_;
      description_ = other.description_;
      minimumValue_ = other.minimumValue_;
      maximumValue_ = other.maximumValue_;
      warningMinimumValue_ = other.warningMinimumValue_;
      warningMaximumValue_ = other.warningMaximumValue_;
      byteOrder_ = other.byteOrder_;
      conversionName_ = other.conversionName_;
      dataBitMask_ = other.dataBitMask_;
      errorBitMask_ = other.errorBitMask_;
      bitShift_ = other.bitShift_;
      offsetValue_ = other.offsetValue_;
      hasFormatOverride_ = other.hasFormatOverride_;
      formatOverride_ = other.formatOverride_;
      hasUnitOverride_ = other.hasUnitOverride_;
      unitOverride_ = other.unitOverride_;
      // A null Function stays null, so the copy also reports the nested message as absent.
      function_ = other.function_ != null ? other.function_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Parameter Clone() {
      // Returns a deep copy through the copy constructor, not a reference to this instance.
      return new Parameter(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int ApplicationGroupIndex {
      get { return applicationGroupIndex_; }
      set {
        applicationGroupIndex_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Identifier {
      get { return identifier_; }
      set {
        // CheckNotNull throws ArgumentNullException on null, which keeps the invariant that string
        // fields are never null; the Length checks in GetHashCode, InternalWriteTo, CalculateSize
        // and MergeFrom rely on it, so clearing a string means assigning "".
        identifier_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::SELNEVO.FFC.Configuration.Format.Protobuf.ParameterType Type {
      get { return type_; }
      set {
        type_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<uint> Channels {
      // There is no setter; callers add or remove items on the returned list, and MergeFrom and
      // parsing append to this same list.
      get { return channels_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Name {
      get { return name_; }
      set {
        name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Description {
      get { return description_; }
      set {
        description_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public double MinimumValue {
      get { return minimumValue_; }
      set {
        minimumValue_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public double MaximumValue {
      get { return maximumValue_; }
      set {
        maximumValue_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public double WarningMinimumValue {
      get { return warningMinimumValue_; }
      set {
        warningMinimumValue_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public double WarningMaximumValue {
      get { return warningMaximumValue_; }
      set {
        warningMaximumValue_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::SELNEVO.FFC.Configuration.Format.Protobuf.ByteOrder ByteOrder {
      get { return byteOrder_; }
      set {
        byteOrder_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ConversionName {
      get { return conversionName_; }
      set {
        conversionName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint DataBitMask {
      get { return dataBitMask_; }
      set {
        dataBitMask_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint ErrorBitMask {
      get { return errorBitMask_; }
      set {
        errorBitMask_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int BitShift {
      get { return bitShift_; }
      set {
        bitShift_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public double OffsetValue {
      get { return offsetValue_; }
      set {
        offsetValue_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool HasFormatOverride {
      get { return hasFormatOverride_; }
      set {
        hasFormatOverride_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string FormatOverride {
      get { return formatOverride_; }
      set {
        formatOverride_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool HasUnitOverride {
      get { return hasUnitOverride_; }
      set {
        hasUnitOverride_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string UnitOverride {
      get { return unitOverride_; }
      set {
        unitOverride_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::SELNEVO.FFC.Configuration.Format.Protobuf.Parameter.Types.FunctionDef Function {
      get { return function_; }
      set {
        // No null check, so assigning null clears the nested message; it is then not written, adds
        // nothing to the hash, and Equals treats it as absent.
        function_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // A non-Parameter argument becomes null through the as cast, so the typed Equals returns
      // false for it.
      return Equals(other as Parameter);
    }

    /// <summary>
    /// Compares every field in declaration order and stops at the first difference, ending with the
    /// unknown fields, so two messages parsed from inputs with different unknown fields are not
    /// equal.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(Parameter other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ApplicationGroupIndex != other.ApplicationGroupIndex) return false;
      if (Identifier != other.Identifier) return false;
      if (Type != other.Type) return false;
      // RepeatedField equality compares element by element in order, so channels [1, 2] and [2, 1]
      // make the messages unequal.
      if(!channels_.Equals(other.channels_)) return false;
      if (Name != other.Name) return false;
      if (Description != other.Description) return false;
      // The bitwise comparer matches doubles by bit pattern rather than with ==, so a NaN equals
      // an identical NaN, and 0.0 differs from -0.0.
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(MinimumValue, other.MinimumValue)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(MaximumValue, other.MaximumValue)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(WarningMinimumValue, other.WarningMinimumValue)) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(WarningMaximumValue, other.WarningMaximumValue)) return false;
      if (ByteOrder != other.ByteOrder) return false;
      if (ConversionName != other.ConversionName) return false;
      if (DataBitMask != other.DataBitMask) return false;
      if (ErrorBitMask != other.ErrorBitMask) return false;
      if (BitShift != other.BitShift) return false;
      if (!pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.Equals(OffsetValue, other.OffsetValue)) return false;
      if (HasFormatOverride != other.HasFormatOverride) return false;
      if (FormatOverride != other.FormatOverride) return false;
      if (HasUnitOverride != other.HasUnitOverride) return false;
      if (UnitOverride != other.UnitOverride) return false;
      // The static object.Equals treats two null Functions as equal and one null as unequal before
      // calling FunctionDef.Equals.
      if (!object.Equals(Function, other.Function)) return false;
      // Also static object.Equals, so two messages that both have null unknown fields compare
      // equal here.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each field that is not at its default, so a freshly
      // constructed Parameter hashes to 1 XOR the empty channel list's hash.
      int hash = 1;
      if (ApplicationGroupIndex != 0) hash ^= ApplicationGroupIndex.GetHashCode();
      if (Identifier.Length != 0) hash ^= Identifier.GetHashCode();
      if (Type != global::SELNEVO.FFC.Configuration.Format.Protobuf.ParameterType.Standard) hash ^= Type.GetHashCode();
      // The channel list is mixed in even when it is empty, unlike the skipped scalar defaults.
      hash ^= channels_.GetHashCode();
      if (Name.Length != 0) hash ^= Name.GetHashCode();
      if (Description.Length != 0) hash ^= Description.GetHashCode();
      // -0.0 == 0D holds, so -0.0 is skipped here even though Equals tells it apart from 0.0; that
      // still leaves equal messages with equal hashes, since bitwise-equal values take the same
      // branch.
      if (MinimumValue != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(MinimumValue);
      if (MaximumValue != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(MaximumValue);
      if (WarningMinimumValue != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(WarningMinimumValue);
      if (WarningMaximumValue != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(WarningMaximumValue);
      if (ByteOrder != global::SELNEVO.FFC.Configuration.Format.Protobuf.ByteOrder.BigEndian) hash ^= ByteOrder.GetHashCode();
      if (ConversionName.Length != 0) hash ^= ConversionName.GetHashCode();
      if (DataBitMask != 0) hash ^= DataBitMask.GetHashCode();
      if (ErrorBitMask != 0) hash ^= ErrorBitMask.GetHashCode();
      if (BitShift != 0) hash ^= BitShift.GetHashCode();
      if (OffsetValue != 0D) hash ^= pbc::ProtobufEqualityComparers.BitwiseDoubleEqualityComparer.GetHashCode(OffsetValue);
      if (HasFormatOverride != false) hash ^= HasFormatOverride.GetHashCode();
      if (FormatOverride.Length != 0) hash ^= FormatOverride.GetHashCode();
      if (HasUnitOverride != false) hash ^= HasUnitOverride.GetHashCode();
      if (UnitOverride.Length != 0) hash ^= UnitOverride.GetHashCode();
      if (function_ != null) hash ^= Function.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Renders the message as JSON for logs and debugging, not as the stored binary form.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // WriteRawMessage wraps the stream and calls InternalWriteTo below.
      output.WriteRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // A field holding its default is never written. Defaults are zero, the empty string, false,
      // the Standard or BigEndian enum and a null message. A reader therefore cannot tell an explicit
      // default from an absent field.
      if (ApplicationGroupIndex != 0) {
        // Tag 8 is field 1 with wire type 0, a varint.
        output.WriteRawTag(8);
        output.WriteInt32(ApplicationGroupIndex);
      }
      if (Identifier.Length != 0) {
        // Tag 18 is field 2 with wire type 2; WriteString writes a varint length followed by the
        // UTF-8 bytes.
        output.WriteRawTag(18);
        output.WriteString(Identifier);
      }
      if (Type != global::SELNEVO.FFC.Configuration.Format.Protobuf.ParameterType.Standard) {
        output.WriteRawTag(24);
        output.WriteEnum((int) Type);
      }
      // Placed between fields 3 and 5 so fields go out in number order; an empty list writes
      // nothing at all.
      channels_.WriteTo(ref output, _repeated_channels_codec);
      if (Name.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(Name);
      }
      if (Description.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(Description);
      }
      if (MinimumValue != 0D) {
        // Tag 57 is 7*8+1, where wire type 1 is a fixed 8 byte value; a -0.0 limit passes the !=
        // 0D test as equal to zero, so it is not written and reads back as 0.0.
        output.WriteRawTag(57);
        output.WriteDouble(MinimumValue);
      }
      if (MaximumValue != 0D) {
        output.WriteRawTag(65);
        output.WriteDouble(MaximumValue);
      }
      if (WarningMinimumValue != 0D) {
        output.WriteRawTag(73);
        output.WriteDouble(WarningMinimumValue);
      }
      if (WarningMaximumValue != 0D) {
        output.WriteRawTag(81);
        output.WriteDouble(WarningMaximumValue);
      }
      if (ByteOrder != global::SELNEVO.FFC.Configuration.Format.Protobuf.ByteOrder.BigEndian) {
        output.WriteRawTag(88);
        output.WriteEnum((int) ByteOrder);
      }
      if (ConversionName.Length != 0) {
        output.WriteRawTag(98);
        output.WriteString(ConversionName);
      }
      if (DataBitMask != 0) {
        output.WriteRawTag(104);
        output.WriteUInt32(DataBitMask);
      }
      if (ErrorBitMask != 0) {
        output.WriteRawTag(112);
        output.WriteUInt32(ErrorBitMask);
      }
      if (BitShift != 0) {
        output.WriteRawTag(120);
        output.WriteInt32(BitShift);
      }
      if (OffsetValue != 0D) {
        // 129 as a varint needs two bytes: the low seven bits (1) with the continuation bit set
        // give 129, and the remaining 1 follows, hence (129, 1).
        output.WriteRawTag(129, 1);
        output.WriteDouble(OffsetValue);
      }
      if (HasFormatOverride != false) {
        output.WriteRawTag(136, 1);
        // Only true is written, because false is the default; tag 136 is 17*8+0.
        output.WriteBool(HasFormatOverride);
      }
      if (FormatOverride.Length != 0) {
        output.WriteRawTag(146, 1);
        output.WriteString(FormatOverride);
      }
      if (HasUnitOverride != false) {
        output.WriteRawTag(152, 1);
        output.WriteBool(HasUnitOverride);
      }
      if (UnitOverride.Length != 0) {
        output.WriteRawTag(162, 1);
        output.WriteString(UnitOverride);
      }
      if (function_ != null) {
        output.WriteRawTag(170, 1);
        // Tag 170 is 21*8+2; WriteMessage writes the nested size as a length prefix and then the
        // FunctionDef fields.
        output.WriteMessage(Function);
      }
      if (_unknownFields != null) {
        // Unknown fields go last, after every known field, in the order they were read.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // Must mirror InternalWriteTo field for field and condition for condition, because writers
      // size their buffers from this result; a field added to one method must be added to the
      // other.
      int size = 0;
      if (ApplicationGroupIndex != 0) {
        // One tag byte plus the varint: ApplicationGroupIndex 300 takes 2 varint bytes and adds 3,
        // while a negative int32 is sign-extended to 10 bytes, so -1 adds 11.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(ApplicationGroupIndex);
      }
      if (Identifier.Length != 0) {
        // ComputeStringSize counts the length prefix plus the UTF-8 bytes, so Identifier "abc"
        // gives 1+3=4 and, with its tag, adds 5.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Identifier);
      }
      if (Type != global::SELNEVO.FFC.Configuration.Format.Protobuf.ParameterType.Standard) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Type);
      }
      // Covers the packed block's tag, its length prefix and each channel's varint, and gives 0
      // for an empty list.
      size += channels_.CalculateSize(_repeated_channels_codec);
      if (Name.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
      }
      if (Description.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Description);
      }
      if (MinimumValue != 0D) {
        // A double is always a fixed 8 bytes on the wire, so any non-zero limit adds 1+8=9
        // whatever its value.
        size += 1 + 8;
      }
      if (MaximumValue != 0D) {
        size += 1 + 8;
      }
      if (WarningMinimumValue != 0D) {
        size += 1 + 8;
      }
      if (WarningMaximumValue != 0D) {
        size += 1 + 8;
      }
      if (ByteOrder != global::SELNEVO.FFC.Configuration.Format.Protobuf.ByteOrder.BigEndian) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) ByteOrder);
      }
      if (ConversionName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ConversionName);
      }
      if (DataBitMask != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(DataBitMask);
      }
      if (ErrorBitMask != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ErrorBitMask);
      }
      if (BitShift != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(BitShift);
      }
      if (OffsetValue != 0D) {
        // From field 16 on the tag takes 2 bytes, so OffsetValue adds 2+8=10.
        size += 2 + 8;
      }
      if (HasFormatOverride != false) {
        // A bool is one varint byte, so a true flag adds 2+1=3.
        size += 2 + 1;
      }
      if (FormatOverride.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(FormatOverride);
      }
      if (HasUnitOverride != false) {
        size += 2 + 1;
      }
      if (UnitOverride.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(UnitOverride);
      }
      if (function_ != null) {
        // ComputeMessageSize adds the nested length prefix to FunctionDef.CalculateSize; for a
        // FunctionDef with code "x" that is 1+3=4, plus the 2 tag bytes.
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(Function);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(Parameter other) {
      // Merging null changes nothing.
      if (other == null) {
        return;
      }
      // Only non-default values overwrite, so a default in other cannot reset a field here: with
      // ApplicationGroupIndex 5 here and 0 in other, the result stays 5.
      if (other.ApplicationGroupIndex != 0) {
        ApplicationGroupIndex = other.ApplicationGroupIndex;
      }
      if (other.Identifier.Length != 0) {
        Identifier = other.Identifier;
      }
      if (other.Type != global::SELNEVO.FFC.Configuration.Format.Protobuf.ParameterType.Standard) {
        Type = other.Type;
      }
      // Channels are appended, not replaced: [1, 2] merged with [2, 3] gives [1, 2, 2, 3].
      channels_.Add(other.channels_);
      if (other.Name.Length != 0) {
        Name = other.Name;
      }
      if (other.Description.Length != 0) {
        Description = other.Description;
      }
      if (other.MinimumValue != 0D) {
        MinimumValue = other.MinimumValue;
      }
      if (other.MaximumValue != 0D) {
        MaximumValue = other.MaximumValue;
      }
      if (other.WarningMinimumValue != 0D) {
        WarningMinimumValue = other.WarningMinimumValue;
      }
      if (other.WarningMaximumValue != 0D) {
        WarningMaximumValue = other.WarningMaximumValue;
      }
      if (other.ByteOrder != global::SELNEVO.FFC.Configuration.Format.Protobuf.ByteOrder.BigEndian) {
        ByteOrder = other.ByteOrder;
      }
      if (other.ConversionName.Length != 0) {
        ConversionName = other.ConversionName;
      }
      if (other.DataBitMask != 0) {
        DataBitMask = other.DataBitMask;
      }
      if (other.ErrorBitMask != 0) {
        ErrorBitMask = other.ErrorBitMask;
      }
      if (other.BitShift != 0) {
        BitShift = other.BitShift;
      }
      if (other.OffsetValue != 0D) {
        OffsetValue = other.OffsetValue;
      }
      if (other.HasFormatOverride != false) {
        HasFormatOverride = other.HasFormatOverride;
      }
      if (other.FormatOverride.Length != 0) {
        FormatOverride = other.FormatOverride;
      }
      if (other.HasUnitOverride != false) {
        HasUnitOverride = other.HasUnitOverride;
      }
      if (other.UnitOverride.Length != 0) {
        UnitOverride = other.UnitOverride;
      }
      if (other.function_ != null) {
        // An empty FunctionDef is created only when other has one and this does not, then merged
        // field by field, so fields of an existing Function survive where other's are default.
        if (function_ == null) {
          Function = new global::SELNEVO.FFC.Configuration.Format.Protobuf.Parameter.Types.FunctionDef();
        }
        Function.MergeFrom(other.Function);
      }
      // Combines the unknown fields of both messages rather than keeping only one side.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadRawMessage calls InternalMergeFrom, so reading into a message that already holds data
      // merges into it rather than replacing it.
      input.ReadRawMessage(this);
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, or at the end of a nested message's length
      // limit, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Tags no case handles are kept in _unknownFields; this includes a known field number
            // with an unexpected wire type, such as field 1 sent as fixed64 (tag 9).
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 8: {
            // A scalar that appears more than once is simply reassigned, so the last occurrence
            // wins.
            ApplicationGroupIndex = input.ReadInt32();
            break;
          }
          case 18: {
            Identifier = input.ReadString();
            break;
          }
          case 24: {
            // ReadEnum returns an int and the cast does no range check, so an unknown number is
            // kept as an undeclared ParameterType value.
            Type = (global::SELNEVO.FFC.Configuration.Format.Protobuf.ParameterType) input.ReadEnum();
            break;
          }
          case 34:
          // Both packed (34) and unpacked (32 = 4*8+0) channel encodings are accepted, and
          // AddEntriesFrom appends either form to the list.
          case 32: {
            channels_.AddEntriesFrom(ref input, _repeated_channels_codec);
            break;
          }
          case 42: {
            Name = input.ReadString();
            break;
          }
          case 50: {
            Description = input.ReadString();
            break;
          }
          case 57: {
            MinimumValue = input.ReadDouble();
            break;
          }
          case 65: {
            MaximumValue = input.ReadDouble();
            break;
          }
          case 73: {
            WarningMinimumValue = input.ReadDouble();
            break;
          }
          case 81: {
            WarningMaximumValue = input.ReadDouble();
            break;
          }
          case 88: {
            ByteOrder = (global::SELNEVO.FFC.Configuration.Format.Protobuf.ByteOrder) input.ReadEnum();
            break;
          }
          case 98: {
            ConversionName = input.ReadString();
            break;
          }
          case 104: {
            DataBitMask = input.ReadUInt32();
            break;
          }
          case 112: {
            ErrorBitMask = input.ReadUInt32();
            break;
          }
          case 120: {
            BitShift = input.ReadInt32();
            break;
          }
          case 129: {
            // ReadTag returns the decoded varint, so the two raw bytes (129, 1) written for
            // OffsetValue arrive here as the single tag 129.
            OffsetValue = input.ReadDouble();
            break;
          }
          case 136: {
            HasFormatOverride = input.ReadBool();
            break;
          }
          case 146: {
            FormatOverride = input.ReadString();
            break;
          }
          case 152: {
            HasUnitOverride = input.ReadBool();
            break;
          }
          case 162: {
            UnitOverride = input.ReadString();
            break;
          }
          case 170: {
            // Repeated Function occurrences merge into one instance instead of the later one
            // replacing the earlier.
            if (function_ == null) {
              Function = new global::SELNEVO.FFC.Configuration.Format.Protobuf.Parameter.Types.FunctionDef();
            }
            input.ReadMessage(Function);
            break;
          }
        }
      }
    }

    #region Nested types
    /// <summary>Container for nested types declared in the Parameter message type.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static partial class Types {
      public sealed partial class FunctionDef : pb::IMessage<FunctionDef>, pb::IBufferMessage {
        /// <summary>
        /// One shared parser that builds an empty FunctionDef for each parse.
        /// </summary>
        private static readonly pb::MessageParser<FunctionDef> _parser = new pb::MessageParser<FunctionDef>(() => new FunctionDef());
        private pb::UnknownFieldSet _unknownFields;

        public const int FunctionLanguageTypeFieldNumber = 1;
        /// <summary>
        /// Sfdl is the default, so it is never written and an absent field reads back as
        /// Sfdl.
        /// </summary>
        private global::SELNEVO.FFC.Configuration.Format.Protobuf.FunctionLanguageType functionLanguageType_ = global::SELNEVO.FFC.Configuration.Format.Protobuf.FunctionLanguageType.Sfdl;

        public const int FunctionCodeFieldNumber = 2;
        private string functionCode_ = "";

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pb::MessageParser<FunctionDef> Parser { get { return _parser; } }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public static pbr::MessageDescriptor Descriptor {
          // FunctionDef's descriptor is the first nested type of Parameter's descriptor.
          get { return global::SELNEVO.FFC.Configuration.Format.Protobuf.Parameter.Descriptor.NestedTypes[0]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        pbr::MessageDescriptor pb::IMessage.Descriptor {
          get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public FunctionDef() {
          OnConstruction();
        }

        partial void OnConstruction();

        /// <summary>
        /// Both fields are immutable values, so copying them is enough; only the unknown fields
        /// need a clone.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public FunctionDef(FunctionDef other) : this() {
          functionLanguageType_ = other.functionLanguageType_;
          functionCode_ = other.functionCode_;
          _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public FunctionDef Clone() {
          return new FunctionDef(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public global::SELNEVO.FFC.Configuration.Format.Protobuf.FunctionLanguageType FunctionLanguageType {
          get { return functionLanguageType_; }
          set {
            functionLanguageType_ = value;
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public string FunctionCode {
          get { return functionCode_; }
          set {
            // Rejects null like the Parameter string setters, so the Length checks below never see
            // a null.
            functionCode_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override bool Equals(object other) {
          return Equals(other as FunctionDef);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public bool Equals(FunctionDef other) {
          if (ReferenceEquals(other, null)) {
            return false;
          }
          if (ReferenceEquals(other, this)) {
            return true;
          }
          if (FunctionLanguageType != other.FunctionLanguageType) return false;
          // String != is an ordinal comparison, so code differing only in case or culture makes
          // the messages unequal.
          if (FunctionCode != other.FunctionCode) return false;
          return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override int GetHashCode() {
          int hash = 1;
          // The default Sfdl adds nothing, so a FunctionDef with default language and
          // empty code hashes to 1.
          if (FunctionLanguageType != global::SELNEVO.FFC.Configuration.Format.Protobuf.FunctionLanguageType.Sfdl) hash ^= FunctionLanguageType.GetHashCode();
          if (FunctionCode.Length != 0) hash ^= FunctionCode.GetHashCode();
          if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
          }
          return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override string ToString() {
          // JSON text for debugging, not the binary form.
          return pb::JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void WriteTo(pb::CodedOutputStream output) {
          // Routes through WriteRawMessage into InternalWriteTo.
          output.WriteRawMessage(this);
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
          // Tag 8 is field 1 as a varint.
          if (FunctionLanguageType != global::SELNEVO.FFC.Configuration.Format.Protobuf.FunctionLanguageType.Sfdl) {
            output.WriteRawTag(8);
            output.WriteEnum((int) FunctionLanguageType);
          }
          if (FunctionCode.Length != 0) {
            // Tag 18 is field 2 with a length prefix.
            output.WriteRawTag(18);
            output.WriteString(FunctionCode);
          }
          if (_unknownFields != null) {
            _unknownFields.WriteTo(ref output);
          }
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public int CalculateSize() {
          // Must match InternalWriteTo byte for byte; FunctionCode "x" alone gives 1+1+1=3.
          int size = 0;
          if (FunctionLanguageType != global::SELNEVO.FFC.Configuration.Format.Protobuf.FunctionLanguageType.Sfdl) {
            size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) FunctionLanguageType);
          }
          if (FunctionCode.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(FunctionCode);
          }
          if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
          }
          return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(FunctionDef other) {
          if (other == null) {
            return;
          }
          // As in Parameter, merging cannot set the language back to Sfdl or the code back
          // to empty.
          if (other.FunctionLanguageType != global::SELNEVO.FFC.Configuration.Format.Protobuf.FunctionLanguageType.Sfdl) {
            FunctionLanguageType = other.FunctionLanguageType;
          }
          if (other.FunctionCode.Length != 0) {
            FunctionCode = other.FunctionCode;
          }
          // Unknown fields from both sides are combined.
          _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public void MergeFrom(pb::CodedInputStream input) {
          // Merges into this instance via InternalMergeFrom, so existing values stay unless the
          // input sets them.
          input.ReadRawMessage(this);
        }
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
          uint tag;
          // When this runs nested inside Parameter, ReadMessage limits the input to the nested
          // length, so ReadTag returns 0 at that boundary and the loop ends there.
          while ((tag = input.ReadTag()) != 0) {
          switch(tag) {
              default:
                _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                break;
              case 8: {
                // The int from ReadEnum is cast without a range check, so an undeclared language
                // number is kept as is.
                FunctionLanguageType = (global::SELNEVO.FFC.Configuration.Format.Protobuf.FunctionLanguageType) input.ReadEnum();
                break;
              }
              case 18: {
                FunctionCode = input.ReadString();
                break;
              }
            }
          }
        }

      }

    }
    #endregion

  }

  #endregion

}

#endregion Designer generated code
