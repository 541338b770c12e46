/*
 * Builds the file descriptor for the stream messages StreamSubscription, StreamRequest,
 * StreamTimeRange, StreamData and StreamDataBurst, and those message classes read it through
 * Descriptor. The static constructor decodes embedded descriptor bytes, resolves them against
 * ModelDataReflection.Descriptor as the one dependency, and registers each type with its parser
 * and property names. StreamRequest and StreamData also declare a oneof, named Option and Data, so
 * only one member of each can be set at a time.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace SELNEVO.RTA.Model.Net.Stream {

  /// <summary>Holder for reflection information generated from protos/API/net_stream.proto</summary>
  public static partial class NetStreamReflection {

    #region Descriptor
    /// <summary>File descriptor for protos/API/net_stream.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Set by the static constructor before any caller can read it.
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs once, on first use. Reading ModelDataReflection.Descriptor starts that holder's own
    /// initialization first, so the dependency exists when this descriptor is built.
    /// </summary>
    static NetStreamReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Chtwcm90b3MvQVBJL25ldF9zdHJlYW0ucHJvdG8SFHJ0YS5tb2RlbC5uZXQu",
            "c3RyZWFtGhtwcm90b3MvQVBJL21vZGVsX2RhdGEucHJvdG8iXQoSU3RyZWFt",
            "U3Vic2NyaXB0aW9uEhIKCmFsbF9ldmVudHMYASABKAgSGQoRYWxsX2RhdGFf",
            "Y2hhbm5lbHMYAiABKAgSGAoQZGF0YV9jaGFubmVsX2lkcxgDIAMoDSJeCg1T",
            "dHJlYW1SZXF1ZXN0Ej0KCXN1YnNjcmliZRgCIAEoCzIoLnJ0YS5tb2RlbC5u",
            "ZXQuc3RyZWFtLlN0cmVhbVN1YnNjcmlwdGlvbkgAQggKBm9wdGlvbkoECAEQ",
            "AiI3Cg9TdHJlYW1UaW1lUmFuZ2USEgoKc3RhcnRfdGltZRgBIAEoEBIQCghl",
            "bmRfdGltZRgCIAEoECK4AgoKU3RyZWFtRGF0YRIWCgxzZXNzaW9uX2pzb24Y",
            "AiABKAlIABI7Cgp0aW1lX3JhbmdlGAMgASgLMiUucnRhLm1vZGVsLm5ldC5z",
            "dHJlYW0uU3RyZWFtVGltZVJhbmdlSAASOwoQdGltZXN0YW1wZWRfZGF0YRgE",
            "IAEoCzIfLnJ0YS5tb2RlbC5kYXRhLlRpbWVzdGFtcGVkRGF0YUgAEjUKDXBl",
            "cmlvZGljX2RhdGEYBSABKAsyHC5ydGEubW9kZWwuZGF0YS5QZXJpb2RpY0Rh",
            "dGFIABIrCghyb3dfZGF0YRgGIAEoCzIXLnJ0YS5tb2RlbC5kYXRhLlJvd0Rh",
            "dGFIABImCgVldmVudBgHIAEoCzIVLnJ0YS5tb2RlbC5kYXRhLkV2ZW50SABC",
            "BgoEZGF0YUoECAEQAiJBCg9TdHJlYW1EYXRhQnVyc3QSLgoEZGF0YRgBIAMo",
            "CzIgLnJ0YS5tb2RlbC5uZXQuc3RyZWFtLlN0cmVhbURhdGFCH6oCHE1BVC5P",
            "Q1MuUlRBLk1vZGVsLk5ldC5TdHJlYW1iBnByb3RvMw=="));
      // GeneratedClrTypeInfo entries are paired with the descriptor's message types by position.
      // StreamData.Descriptor and the others depend on this order, so an entry cannot be reordered
      // without its message.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::SELNEVO.RTA.Model.Data.ModelDataReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.RTA.Model.Net.Stream.StreamSubscription), global::SELNEVO.RTA.Model.Net.Stream.StreamSubscription.Parser, new[]{ "AllEvents", "AllDataChannels", "DataChannelIds" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.RTA.Model.Net.Stream.StreamRequest), global::SELNEVO.RTA.Model.Net.Stream.StreamRequest.Parser, new[]{ "Subscribe" }, new[]{ "Option" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.RTA.Model.Net.Stream.StreamTimeRange), global::SELNEVO.RTA.Model.Net.Stream.StreamTimeRange.Parser, new[]{ "StartTime", "EndTime" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.RTA.Model.Net.Stream.StreamData), global::SELNEVO.RTA.Model.Net.Stream.StreamData.Parser, new[]{ "SessionJson", "TimeRange", "TimestampedData", "PeriodicData", "RowData", "Event" }, new[]{ "Data" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.RTA.Model.Net.Stream.StreamDataBurst), global::SELNEVO.RTA.Model.Net.Stream.StreamDataBurst.Parser, new[]{ "Data" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
