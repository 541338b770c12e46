/*
 * Decodes a fixed, serialized schema and turns it into a Google.Protobuf FileDescriptor that binds
 * the schema's messages and enums to the CLR types of this namespace, so the library can parse,
 * format and reflect over them. The work is done once, in the static constructor, which the
 * runtime runs before the first read of Descriptor; after that, the getter only returns the stored
 * object. Building the descriptor first pulls in FFCReflection.Descriptor as its sole dependency,
 * so that class is initialised before this one finishes. The suppressed warnings cover missing XML
 * docs, use of obsolete members, and CLSCompliant attributes in an assembly not marked compliant.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace SELNEVO.FFC.Configuration.Format.Protobuf {

  /// <summary>Holder for reflection information generated from atlas_f_f_c.proto</summary>
  public static partial class AtlasFFCReflection {

    #region Descriptor
    /// <summary>File descriptor for atlas_f_f_c.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The static constructor has always run before this getter executes, because C# runs a
      // type's initializer before the first use of any of its static members. If that constructor
      // threw, this access and every later one rethrows a TypeInitializationException instead of
      // returning null.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only by the static constructor and read only through Descriptor, so it holds one
    /// shared instance for the life of the application domain. No code here replaces or clears it
    /// after it is set.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// This is an explicit static constructor, so the type is not marked beforefieldinit.
    /// Initialisation therefore happens lazily, at the first access to Descriptor, and not at an
    /// earlier moment the runtime picks. Any failure here leaves the class unusable for the rest of
    /// the process. Such a failure can be malformed base64, bytes the library cannot parse as a
    /// descriptor, or a type table that does not match the schema.
    /// </summary>
    static AtlasFFCReflection() {
      // string.Concat joins the chunks in their listed order into one base64 text, which is then
      // decoded into the serialized schema bytes. Editing, dropping or reordering any chunk
      // changes those bytes. A total length that is not a multiple of four, or any character
      // outside the base64 alphabet, makes FromBase64String throw a FormatException. The padding
      // at the end of the last chunk belongs to the final group and must stay where it is.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChFhdGxhc19mX2ZfYy5wcm90bxIJZmZjLmF0bGFzGgtmX2ZfYy5wcm90byLd",
            "GQoJRkZDTGF5b3V0Ei8KCG1ldGFkYXRhGAEgASgLMh0uZmZjLmF0bGFzLkZG",
            "Q0xheW91dC5NZXRhZGF0YRI8CgxhcHBsaWNhdGlvbnMYAiADKAsyJi5mZmMu",
            "YXRsYXMuRkZDTGF5b3V0LkFwcGxpY2F0aW9uc0VudHJ5EjMKCnBhcmFtZXRl",
            "cnMYAyABKAsyHy5mZmMuYXRsYXMuRkZDTGF5b3V0LlBhcmFtZXRlcnMSLwoI",
            "Y2hhbm5lbHMYBCABKAsyHS5mZmMuYXRsYXMuRkZDTGF5b3V0LkNoYW5uZWxz",
            "EjUKC2NvbnZlcnNpb25zGAUgASgLMiAuZmZjLmF0bGFzLkZGQ0xheW91dC5D",
            "b252ZXJzaW9ucxJAChFldmVudF9kZWZpbml0aW9ucxgGIAEoCzIlLmZmYy5h",
            "dGxhcy5GRkNMYXlvdXQuRXZlbnREZWZpbml0aW9ucxJAChFlcnJvcl9kZWZp",
            "bml0aW9ucxgHIAEoCzIlLmZmYy5hdGxhcy5GRkNMYXlvdXQuRXJyb3JEZWZp",
            "bml0aW9ucxJTChtzb3VyY2VfY2hhbm5lbF9kZXNjcmlwdGlvbnMYCCABKAsy",
            "Li5mZmMuYXRsYXMuRkZDTGF5b3V0LlNvdXJjZUNoYW5uZWxEZXNjcmlwdGlv",
            "bnMa5AUKClBhcmFtZXRlcnMSTAoSYXBwbGljYXRpb25fZ3JvdXBzGAEgAygL",
            "MjAuZmZjLmF0bGFzLkZGQ0xheW91dC5QYXJhbWV0ZXJzLkFwcGxpY2F0aW9u",
            "R3JvdXASJAoMZ3JvdXBfYmxvY2tzGAIgASgLMg4uZmZjLkJsb2NrTGlzdBIo",
            "ChBwYXJhbWV0ZXJfYmxvY2tzGAMgASgLMg4uZmZjLkJsb2NrTGlzdBITCgtn",
            "cm91cF9jb3VudBgEIAEoBRIXCg9wYXJhbWV0ZXJfY291bnQYBSABKAUSJwoQ",
            "aWRlbnRpZmllcl9pbmRleBgGIAEoCzINLmZmYy5CbG9ja1JlZhIoChFpZGVu",
            "dGlmaWVyX2ZpbHRlchgHIAEoCzINLmZmYy5CbG9ja1JlZhIzChxpZGVudGlm",
            "aWVyX3dpdGhvdXRfYXBwX2luZGV4GAggASgLMg0uZmZjLkJsb2NrUmVmEjQK",
            "HWlkZW50aWZpZXJfd2l0aG91dF9hcHBfZmlsdGVyGAkgASgLMg0uZmZjLkJs",
            "b2NrUmVmEiEKCm5hbWVfaW5kZXgYCiABKAsyDS5mZmMuQmxvY2tSZWYSIgoL",
            "bmFtZV9maWx0ZXIYCyABKAsyDS5mZmMuQmxvY2tSZWYahAIKEEFwcGxpY2F0",
            "aW9uR3JvdXASDAoEbmFtZRgBIAEoCRIiCgpyb290X2dyb3VwGAIgASgLMg4u",
            "ZmZjLlJlY29yZFJlZhIpCg5hbGxfcGFyYW1ldGVycxgDIAEoCzIRLmZmYy5T",
            "Y3JvbGxSZWdpb24SLgoTc3RhbmRhcmRfcGFyYW1ldGVycxgEIAEoCzIRLmZm",
            "Yy5TY3JvbGxSZWdpb24SNAoZc3RhbmRhcmRfZXJyb3JfcGFyYW1ldGVycxgF",
            "IAEoCzIRLmZmYy5TY3JvbGxSZWdpb24SLQoSdmlydHVhbF9wYXJhbWV0ZXJz",
            "GAYgASgLMhEuZmZjLlNjcm9sbFJlZ2lvbhq0AQoIQ2hhbm5lbHMSJgoOY2hh",
            "bm5lbF9ibG9ja3MYASABKAsyDi5mZmMuQmxvY2tMaXN0EhUKDWNoYW5uZWxf",
            "Y291bnQYAiABKAUSGAoQZmlyc3RfY2hhbm5lbF9pZBgDIAEoDRIlCgxjaGFu",
            "bmVsX3JlZnMYBCABKAsyDy5mZmMuUmVjb3JkUmVmcxIoChFkYXRhX3NvdXJj",
            "ZV9pbmRleBgFIAEoCzINLmZmYy5CbG9ja1JlZhq3AwoLQ29udmVyc2lvbnMS",
            "TQoSYXBwbGljYXRpb25fZ3JvdXBzGAEgAygLMjEuZmZjLmF0bGFzLkZGQ0xh",
            "eW91dC5Db252ZXJzaW9ucy5BcHBsaWNhdGlvbkdyb3VwEikKEWNvbnZlcnNp",
            "b25fYmxvY2tzGAIgASgLMg4uZmZjLkJsb2NrTGlzdBIYChBjb252ZXJzaW9u",
            "X2NvdW50GAMgASgFEiEKCm5hbWVfaW5kZXgYByABKAsyDS5mZmMuQmxvY2tS",
            "ZWYSIgoLbmFtZV9maWx0ZXIYCCABKAsyDS5mZmMuQmxvY2tSZWYazAEKEEFw",
            "cGxpY2F0aW9uR3JvdXASDAoEbmFtZRgBIAEoCRIeCgNhbGwYAiABKAsyES5m",
            "ZmMuU2Nyb2xsUmVnaW9uEiMKCHJhdGlvbmFsGAMgASgLMhEuZmZjLlNjcm9s",
            "bFJlZ2lvbhIgCgV0YWJsZRgEIAEoCzIRLmZmYy5TY3JvbGxSZWdpb24SHwoE",
            "dGV4dBgFIAEoCzIRLmZmYy5TY3JvbGxSZWdpb24SIgoHZm9ybXVsYRgGIAEo",
            "CzIRLmZmYy5TY3JvbGxSZWdpb24a6AMKEEV2ZW50RGVmaW5pdGlvbnMSUgoS",
            "YXBwbGljYXRpb25fZ3JvdXBzGAEgAygLMjYuZmZjLmF0bGFzLkZGQ0xheW91",
            "dC5FdmVudERlZmluaXRpb25zLkFwcGxpY2F0aW9uR3JvdXASLwoXZXZlbnRf",
            "ZGVmaW5pdGlvbl9ibG9ja3MYAiABKAsyDi5mZmMuQmxvY2tMaXN0Eh4KFmV2",
            "ZW50X2RlZmluaXRpb25fY291bnQYAyABKAUSIwoMaGV4X2lkX2luZGV4GAQg",
            "ASgLMg0uZmZjLkJsb2NrUmVmEiQKDWhleF9pZF9maWx0ZXIYBSABKAsyDS5m",
            "ZmMuQmxvY2tSZWYSJAoNaWRfY29kZV9pbmRleBgGIAEoCzINLmZmYy5CbG9j",
            "a1JlZhIlCg5pZF9jb2RlX2ZpbHRlchgHIAEoCzINLmZmYy5CbG9ja1JlZhIp",
            "ChJxdWFsaWZpZWRfaWRfaW5kZXgYCCABKAsyDS5mZmMuQmxvY2tSZWYSKgoT",
            "cXVhbGlmaWVkX2lkX2ZpbHRlchgJIAEoCzINLmZmYy5CbG9ja1JlZhpAChBB",
            "cHBsaWNhdGlvbkdyb3VwEgwKBG5hbWUYASABKAkSHgoDYWxsGAIgASgLMhEu",
            "ZmZjLlNjcm9sbFJlZ2lvbhrwAwoQRXJyb3JEZWZpbml0aW9ucxJSChJhcHBs",
            "aWNhdGlvbl9ncm91cHMYASADKAsyNi5mZmMuYXRsYXMuRkZDTGF5b3V0LkVy",
            "cm9yRGVmaW5pdGlvbnMuQXBwbGljYXRpb25Hcm91cBIvChdlcnJvcl9kZWZp",
            "bml0aW9uX2Jsb2NrcxgCIAEoCzIOLmZmYy5CbG9ja0xpc3QSHgoWZXJyb3Jf",
            "ZGVmaW5pdGlvbl9jb3VudBgDIAEoBRIxChpwYXJhbWV0ZXJfaWRlbnRpZmll",
            "cl9pbmRleBgEIAEoCzINLmZmYy5CbG9ja1JlZhIyChtwYXJhbWV0ZXJfaWRl",
            "bnRpZmllcl9maWx0ZXIYBSABKAsyDS5mZmMuQmxvY2tSZWYSIgoLZ3JvdXBf",
            "aW5kZXgYBiABKAsyDS5mZmMuQmxvY2tSZWYSIwoMZ3JvdXBfZmlsdGVyGAcg",
            "ASgLMg0uZmZjLkJsb2NrUmVmEiEKCm5hbWVfaW5kZXgYCCABKAsyDS5mZmMu",
            "QmxvY2tSZWYSIgoLbmFtZV9maWx0ZXIYCSABKAsyDS5mZmMuQmxvY2tSZWYa",
            "QAoQQXBwbGljYXRpb25Hcm91cBIMCgRuYW1lGAEgASgJEh4KA2FsbBgCIAEo",
            "CzIRLmZmYy5TY3JvbGxSZWdpb24angIKGVNvdXJjZUNoYW5uZWxEZXNjcmlw",
            "dGlvbnMSLQoVc291cmNlX2NoYW5uZWxfYmxvY2tzGAEgASgLMg4uZmZjLkJs",
            "b2NrTGlzdBIcChRzb3VyY2VfY2hhbm5lbF9jb3VudBgCIAEoBRIqCg9sb2dn",
            "ZWRfY2hhbm5lbHMYAyABKAsyES5mZmMuU2Nyb2xsUmVnaW9uEicKDHJvd19j",
            "aGFubmVscxgEIAEoCzIRLmZmYy5TY3JvbGxSZWdpb24SLgoXc291cmNlX2No",
            "YW5uZWxfaWRfaW5kZXgYBSABKAsyDS5mZmMuQmxvY2tSZWYSLwoYc291cmNl",
            "X2NoYW5uZWxfaWRfZmlsdGVyGAYgASgLMg0uZmZjLkJsb2NrUmVmGkcKCE1l",
            "dGFkYXRhEhUKDW1ham9yX3ZlcnNpb24YAiABKAUSFQoNbWlub3JfdmVyc2lv",
            "bhgDIAEoBRINCgVmbGFncxgBIAEoBRpLChFBcHBsaWNhdGlvbnNFbnRyeRIL",
            "CgNrZXkYASABKAkSJQoFdmFsdWUYAiABKAsyFi5mZmMuYXRsYXMuQXBwbGlj",
            "YXRpb246AjgBIpYCCgtBcHBsaWNhdGlvbhITCgtkZXNjcmlwdGlvbhgBIAEo",
            "CRIaChJoYXNfYXBwbGljYXRpb25faWQYAiABKAgSFgoOYXBwbGljYXRpb25f",
            "aWQYAyABKA0SHwoXaGFzX2FwcGxpY2F0aW9uX3ZlcnNpb24YBSABKAgSGwoT",
            "YXBwbGljYXRpb25fdmVyc2lvbhgGIAEoDRIiChpoYXNfYXBwbGljYXRpb25f",
            "Y29tbXNfcGF0aBgHIAEoCBIeChZhcHBsaWNhdGlvbl9jb21tc19wYXRoGAgg",
            "ASgJEhAKCG93bmVyX2lkGAQgASgDEioKC3JkYV9zdXBwb3J0GAkgASgOMhUu",
            "ZmZjLmF0bGFzLlJkYVN1cHBvcnQinwIKDlBhcmFtZXRlckdyb3VwEh8KF2Fw",
            "cGxpY2F0aW9uX2dyb3VwX2luZGV4GAEgASgFEhIKCmlkZW50aWZpZXIYAiAB",
            "KAkSEwoLZGVzY3JpcHRpb24YAyABKAkSJAoMY2hpbGRfZ3JvdXBzGAQgAygL",
            "Mg4uZmZjLlJlY29yZFJlZhImCg5wYXJhbWV0ZXJfcmVmcxgFIAMoCzIOLmZm",
            "Yy5SZWNvcmRSZWYSLwoUY2hpbGRfc3VidHJlZV9ncm91cHMYBiABKAsyES5m",
            "ZmMuU2Nyb2xsUmVnaW9uEiYKHmNoaWxkX3N1YnRyZWVfcGFyYW1ldGVyc19j",
            "b3VudBgHIAEoBRIcChRpc19hcHBsaWNhdGlvbl9ncm91cBgIIAEoCCKnBQoJ",
            "UGFyYW1ldGVyEh8KF2FwcGxpY2F0aW9uX2dyb3VwX2luZGV4GAEgASgFEhIK",
            "CmlkZW50aWZpZXIYAiABKAkSJgoEdHlwZRgDIAEoDjIYLmZmYy5hdGxhcy5Q",
            "YXJhbWV0ZXJUeXBlEhAKCGNoYW5uZWxzGAQgAygNEgwKBG5hbWUYBSABKAkS",
            "EwoLZGVzY3JpcHRpb24YBiABKAkSFQoNbWluaW11bV92YWx1ZRgHIAEoARIV",
            "Cg1tYXhpbXVtX3ZhbHVlGAggASgBEh0KFXdhcm5pbmdfbWluaW11bV92YWx1",
            "ZRgJIAEoARIdChV3YXJuaW5nX21heGltdW1fdmFsdWUYCiABKAESKAoKYnl0",
            "ZV9vcmRlchgLIAEoDjIULmZmYy5hdGxhcy5CeXRlT3JkZXISFwoPY29udmVy",
            "c2lvbl9uYW1lGAwgASgJEhUKDWRhdGFfYml0X21hc2sYDSABKA0SFgoOZXJy",
            "b3JfYml0X21hc2sYDiABKA0SEQoJYml0X3NoaWZ0GA8gASgFEhQKDG9mZnNl",
            "dF92YWx1ZRgQIAEoARIbChNoYXNfZm9ybWF0X292ZXJyaWRlGBEgASgIEhcK",
            "D2Zvcm1hdF9vdmVycmlkZRgSIAEoCRIZChFoYXNfdW5pdF9vdmVycmlkZRgT",
            "IAEoCBIVCg11bml0X292ZXJyaWRlGBQgASgJEjIKCGZ1bmN0aW9uGBUgASgL",
            "MiAuZmZjLmF0bGFzLlBhcmFtZXRlci5GdW5jdGlvbkRlZhplCgtGdW5jdGlv",
            "bkRlZhI/ChZmdW5jdGlvbl9sYW5ndWFnZV90eXBlGAEgASgOMh8uZmZjLmF0",
            "bGFzLkZ1bmN0aW9uTGFuZ3VhZ2VUeXBlEhUKDWZ1bmN0aW9uX2NvZGUYAiAB",
            "KAkiuQUKB0NoYW5uZWwSCgoCaWQYASABKA0SDAoEbmFtZRgCIAEoCRIQCghp",
            "bnRlcnZhbBgDIAEoBBIuCglkYXRhX3R5cGUYBCABKA4yGy5mZmMuYXRsYXMu",
            "Q2hhbm5lbC5EYXRhVHlwZRIyCgtkYXRhX3NvdXJjZRgFIAEoDjIdLmZmYy5h",
            "dGxhcy5DaGFubmVsLkRhdGFTb3VyY2Ui8AEKCkRhdGFTb3VyY2USGAoUREFU",
            "QV9TT1VSQ0VfUEVSSU9ESUMQABIYChREQVRBX1NPVVJDRV9ST1dfREFUQRAB",
            "EhcKE0RBVEFfU09VUkNFX1NZTkNIUk8QAhIgChxEQVRBX1NPVVJDRV9TQU1Q",
            "TEVEX1BFUklPRElDEAMSGgoWREFUQV9TT1VSQ0VfRVZFTlRfREFUQRAEEhsK",
            "F0RBVEFfU09VUkNFX1NDQUxBUl9EQVRBEAUSGAoUREFUQV9TT1VSQ0VfQ0FO",
            "X0RBVEEQBhIgChxEQVRBX1NPVVJDRV9USU1FU1RBTVBFRF9EQVRBEAciqgIK",
            "CERhdGFUeXBlEhwKGERBVEFfVFlQRV9VTlNJR05FRF84X0JJVBAAEhoKFkRB",
            "VEFfVFlQRV9TSUdORURfOF9CSVQQARIdChlEQVRBX1RZUEVfVU5TSUdORURf",
            "MTZfQklUEAISGwoXREFUQV9UWVBFX1NJR05FRF8xNl9CSVQQAxIdChlEQVRB",
            "X1RZUEVfVU5TSUdORURfMzJfQklUEAQSGwoXREFUQV9UWVBFX1NJR05FRF8z",
            "Ml9CSVQQBRIjCh9EQVRBX1RZUEVfRkxPQVRJTkdfUE9JTlRfMzJfQklUEAYS",
            "KgomREFUQV9UWVBFX1RSSVBMRV9GTE9BVElOR19QT0lOVF8zMl9CSVQQBxIb",
            "ChdEQVRBX1RZUEVfRE9VQkxFXzY0X0JJVBAIIt4ECgpDb252ZXJzaW9uEh8K",
            "F2FwcGxpY2F0aW9uX2dyb3VwX2luZGV4GAEgASgFEgwKBG5hbWUYAiABKAkS",
            "DAoEdW5pdBgDIAEoCRIOCgZmb3JtYXQYBCABKAkSOAoLcmF0aW9uYWxEZWYY",
            "BSABKAsyIS5mZmMuYXRsYXMuQ29udmVyc2lvbi5SYXRpb25hbERlZkgAEjAK",
            "B3RleHREZWYYBiABKAsyHS5mZmMuYXRsYXMuQ29udmVyc2lvbi5UZXh0RGVm",
            "SAASMgoIdGFibGVEZWYYByABKAsyHi5mZmMuYXRsYXMuQ29udmVyc2lvbi5U",
            "YWJsZURlZkgAEjYKCmZvcm11bGFEZWYYCCABKAsyIC5mZmMuYXRsYXMuQ29u",
            "dmVyc2lvbi5Gb3JtdWxhRGVmSAAaVgoHVGV4dERlZhITCgtsb29rdXBfa2V5",
            "cxgBIAMoARIaChJsb29rdXBfdGV4dF92YWx1ZXMYAiADKAkSGgoSZGVmYXVs",
            "dF90ZXh0X3ZhbHVlGAMgASgJGk8KCFRhYmxlRGVmEhIKCnJhd192YWx1ZXMY",
            "ASADKAESGQoRY2FsaWJyYXRlZF92YWx1ZXMYAiADKAESFAoMaW50ZXJwb2xh",
            "dGVkGAMgASgIGlUKC1JhdGlvbmFsRGVmEgoKAmMxGAEgASgBEgoKAmMyGAIg",
            "ASgBEgoKAmMzGAMgASgBEgoKAmM0GAQgASgBEgoKAmM1GAUgASgBEgoKAmM2",
            "GAYgASgBGh0KCkZvcm11bGFEZWYSDwoHZm9ybXVsYRgBIAEoCUIMCgpkZWZp",
            "bml0aW9uIrQBCg9FcnJvckRlZmluaXRpb24SHwoXYXBwbGljYXRpb25fZ3Jv",
            "dXBfaW5kZXgYASABKAUSDAoEbmFtZRgCIAEoCRINCgVncm91cBgDIAEoCRIT",
            "CgtkZXNjcmlwdGlvbhgEIAEoCRILCgNiaXQYBSABKAUSIAoYY3VycmVudF9l",
            "cnJvcl9pZGVudGlmaWVyGAYgASgJEh8KF2xvZ2dlZF9lcnJvcl9pZGVudGlm",
            "aWVyGAcgASgJIpUCCg9FdmVudERlZmluaXRpb24SHwoXYXBwbGljYXRpb25f",
            "Z3JvdXBfaW5kZXgYASABKAUSCgoCaWQYAiABKAUSDwoHaWRfY29kZRgDIAEo",
            "CRITCgtkZXNjcmlwdGlvbhgFIAEoCRI1Cghwcmlvcml0eRgGIAEoDjIjLmZm",
            "Yy5hdGxhcy5FdmVudERlZmluaXRpb24uUHJpb3JpdHkSGAoQY29udmVyc2lv",
            "bl9uYW1lcxgHIAMoCSJYCghQcmlvcml0eRIRCg1QUklPUklUWV9ISUdIEAAS",
            "EwoPUFJJT1JJVFlfTUVESVVNEAESEAoMUFJJT1JJVFlfTE9XEAISEgoOUFJJ",
            "T1JJVFlfREVCVUcQA0oECAQQBSKoBQoYU291cmNlQ2hhbm5lbERlc2NyaXB0",
            "aW9uEhIKCmNoYW5uZWxfaWQYASABKA0SMAoSY2hhbm5lbF9ieXRlX29yZGVy",
            "GAIgASgOMhQuZmZjLmF0bGFzLkJ5dGVPcmRlchItCg91bml0X2J5dGVfb3Jk",
            "ZXIYAyABKA4yFC5mZmMuYXRsYXMuQnl0ZU9yZGVyEkUKCWRhdGFfdHlwZRgE",
            "IAEoDjIyLmZmYy5hdGxhcy5Tb3VyY2VDaGFubmVsRGVzY3JpcHRpb24uU291",
            "cmNlRGF0YVR5cGUSJAocc291cmNlX2NoYW5uZWxfY29udHJvbGxlcl9pZBgF",
            "IAEoDRIeChZzb3VyY2VfY2hhbm5lbF9hZGRyZXNzGAYgASgNEhkKEXNvdXJj",
            "ZV9jaGFubmVsX2lkGAcgASgNEhEKCWhpZ2hfYnl0ZRgIIAEoDRIQCghpbnRl",
            "cnZhbBgJIAEoBCLJAgoOU291cmNlRGF0YVR5cGUSGgoWU09VUkNFX0RBVEFf",
            "VFlQRV9VQllURRAAEhoKFlNPVVJDRV9EQVRBX1RZUEVfU0JZVEUQARIaChZT",
            "T1VSQ0VfREFUQV9UWVBFX1VXT1JEEAISGgoWU09VUkNFX0RBVEFfVFlQRV9T",
            "V09SRBADEhoKFlNPVVJDRV9EQVRBX1RZUEVfVUxPTkcQBBIaChZTT1VSQ0Vf",
            "REFUQV9UWVBFX1NMT05HEAUSGgoWU09VUkNFX0RBVEFfVFlQRV9GTE9BVBAG",
            "EhwKGFNPVVJDRV9EQVRBX1RZUEVfVU5LTk9XThAHEhoKFlNPVVJDRV9EQVRB",
            "X1RZUEVfUVdPUkQQCBIbChdTT1VSQ0VfREFUQV9UWVBFX1NRV09SRBAJEhwK",
            "GFNPVVJDRV9EQVRBX1RZUEVfRkxPQVQ2NBAKKkgKDVBhcmFtZXRlclR5cGUS",
            "GwoXUEFSQU1FVEVSX1RZUEVfU1RBTkRBUkQQABIaChZQQVJBTUVURVJfVFlQ",
            "RV9WSVJUVUFMEAEqRgoKUmRhU3VwcG9ydBIZChVSREFfU1VQUE9SVF9TVVBQ",
            "T1JURUQQABIdChlSREFfU1VQUE9SVF9OT1RfU1VQUE9SVEVEEAEqrgEKFEZ1",
            "bmN0aW9uTGFuZ3VhZ2VUeXBlEh8KG0ZVTkNUSU9OX0xBTkdVQUdFX1RZUEVf",
            "U0ZETBAAEiQKIEZVTkNUSU9OX0xBTkdVQUdFX1RZUEVfRkRMX1NIQVJQEAES",
            "KwonRlVOQ1RJT05fTEFOR1VBR0VfVFlQRV9GRExfU0hBUlBfU0NSSVBUEAIS",
            "IgoeRlVOQ1RJT05fTEFOR1VBR0VfVFlQRV9DX1NIQVJQEAMqXgoJQnl0ZU9y",
            "ZGVyEhkKFUJZVEVfT1JERVJfQklHX0VORElBThAAEhwKGEJZVEVfT1JERVJf",
            "TElUVExFX0VORElBThABEhgKFEJZVEVfT1JERVJfVU5ERUZJTkVEEAJCMUgD",
            "gAEAqgIpTUFULk9DUy5GRkMuQ29uZmlndXJhdGlvbi5Gb3JtYXQuUHJvdG9i",
            "dWZiBnByb3RvMw=="));
      // FromGeneratedCode parses the bytes, resolves references through the dependency array, and
      // then pairs the schema with this type table by position. The table lists four top-level
      // enums, then null for extensions, then nine top-level messages. Each message entry gives
      // its class, its parser, its property names in field order, its oneof names, its nested
      // enums and its nested messages. Conversion is the only entry that names a oneof,
      // Definition. The null after Metadata fills the slot of a nested message with no class, as
      // the C# runtime does for map entries. Any entry added, dropped or reordered without
      // matching the bytes breaks the pairing.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::SELNEVO.FFC.Protobuf.FFCReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.ParameterType), typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.RdaSupport), typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.FunctionLanguageType), typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.ByteOrder), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout), global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Parser, new[]{ "Metadata", "Applications", "Parameters", "Channels", "Conversions", "EventDefinitions", "ErrorDefinitions", "SourceChannelDescriptions" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Parameters), global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Parameters.Parser, new[]{ "ApplicationGroups", "GroupBlocks", "ParameterBlocks", "GroupCount", "ParameterCount", "IdentifierIndex", "IdentifierFilter", "IdentifierWithoutAppIndex", "IdentifierWithoutAppFilter", "NameIndex", "NameFilter" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Parameters.Types.ApplicationGroup), global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Parameters.Types.ApplicationGroup.Parser, new[]{ "Name", "RootGroup", "AllParameters", "StandardParameters", "StandardErrorParameters", "VirtualParameters" }, null, null, null, null)}),
            new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Channels), global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Channels.Parser, new[]{ "ChannelBlocks", "ChannelCount", "FirstChannelId", "ChannelRefs", "DataSourceIndex" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Conversions), global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Conversions.Parser, new[]{ "ApplicationGroups", "ConversionBlocks", "ConversionCount", "NameIndex", "NameFilter" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Conversions.Types.ApplicationGroup), global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Conversions.Types.ApplicationGroup.Parser, new[]{ "Name", "All", "Rational", "Table", "Text", "Formula" }, null, null, null, null)}),
            new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.EventDefinitions), global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.EventDefinitions.Parser, new[]{ "ApplicationGroups", "EventDefinitionBlocks", "EventDefinitionCount", "HexIdIndex", "HexIdFilter", "IdCodeIndex", "IdCodeFilter", "QualifiedIdIndex", "QualifiedIdFilter" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.EventDefinitions.Types.ApplicationGroup), global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.EventDefinitions.Types.ApplicationGroup.Parser, new[]{ "Name", "All" }, null, null, null, null)}),
            new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.ErrorDefinitions), global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.ErrorDefinitions.Parser, new[]{ "ApplicationGroups", "ErrorDefinitionBlocks", "ErrorDefinitionCount", "ParameterIdentifierIndex", "ParameterIdentifierFilter", "GroupIndex", "GroupFilter", "NameIndex", "NameFilter" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.ErrorDefinitions.Types.ApplicationGroup), global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.ErrorDefinitions.Types.ApplicationGroup.Parser, new[]{ "Name", "All" }, null, null, null, null)}),
            new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.SourceChannelDescriptions), global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.SourceChannelDescriptions.Parser, new[]{ "SourceChannelBlocks", "SourceChannelCount", "LoggedChannels", "RowChannels", "SourceChannelIdIndex", "SourceChannelIdFilter" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Metadata), global::SELNEVO.FFC.Configuration.Format.Protobuf.FFCLayout.Types.Metadata.Parser, new[]{ "MajorVersion", "MinorVersion", "Flags" }, null, null, null, null),
            null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.Application), global::SELNEVO.FFC.Configuration.Format.Protobuf.Application.Parser, new[]{ "Description", "HasApplicationId", "ApplicationId", "HasApplicationVersion", "ApplicationVersion", "HasApplicationCommsPath", "ApplicationCommsPath", "OwnerId", "RdaSupport" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.ParameterGroup), global::SELNEVO.FFC.Configuration.Format.Protobuf.ParameterGroup.Parser, new[]{ "ApplicationGroupIndex", "Identifier", "Description", "ChildGroups", "ParameterRefs", "ChildSubtreeGroups", "ChildSubtreeParametersCount", "IsApplicationGroup" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.Parameter), global::SELNEVO.FFC.Configuration.Format.Protobuf.Parameter.Parser, new[]{ "ApplicationGroupIndex", "Identifier", "Type", "Channels", "Name", "Description", "MinimumValue", "MaximumValue", "WarningMinimumValue", "WarningMaximumValue", "ByteOrder", "ConversionName", "DataBitMask", "ErrorBitMask", "BitShift", "OffsetValue", "HasFormatOverride", "FormatOverride", "HasUnitOverride", "UnitOverride", "Function" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.Parameter.Types.FunctionDef), global::SELNEVO.FFC.Configuration.Format.Protobuf.Parameter.Types.FunctionDef.Parser, new[]{ "FunctionLanguageType", "FunctionCode" }, null, null, null, null)}),
            new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.Channel), global::SELNEVO.FFC.Configuration.Format.Protobuf.Channel.Parser, new[]{ "Id", "Name", "Interval", "DataType", "DataSource" }, null, new[]{typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.Channel.Types.DataSource), typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.Channel.Types.DataType) }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.Conversion), global::SELNEVO.FFC.Configuration.Format.Protobuf.Conversion.Parser, new[]{ "ApplicationGroupIndex", "Name", "Unit", "Format", "RationalDef", "TextDef", "TableDef", "FormulaDef" }, new[]{ "Definition" }, null, null, new pbr::GeneratedClrTypeInfo[] { new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.Conversion.Types.TextDef), global::SELNEVO.FFC.Configuration.Format.Protobuf.Conversion.Types.TextDef.Parser, new[]{ "LookupKeys", "LookupTextValues", "DefaultTextValue" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.Conversion.Types.TableDef), global::SELNEVO.FFC.Configuration.Format.Protobuf.Conversion.Types.TableDef.Parser, new[]{ "RawValues", "CalibratedValues", "Interpolated" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.Conversion.Types.RationalDef), global::SELNEVO.FFC.Configuration.Format.Protobuf.Conversion.Types.RationalDef.Parser, new[]{ "C1", "C2", "C3", "C4", "C5", "C6" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.Conversion.Types.FormulaDef), global::SELNEVO.FFC.Configuration.Format.Protobuf.Conversion.Types.FormulaDef.Parser, new[]{ "Formula" }, null, null, null, null)}),
            new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.ErrorDefinition), global::SELNEVO.FFC.Configuration.Format.Protobuf.ErrorDefinition.Parser, new[]{ "ApplicationGroupIndex", "Name", "Group", "Description", "Bit", "CurrentErrorIdentifier", "LoggedErrorIdentifier" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.EventDefinition), global::SELNEVO.FFC.Configuration.Format.Protobuf.EventDefinition.Parser, new[]{ "ApplicationGroupIndex", "Id", "IdCode", "Description", "Priority", "ConversionNames" }, null, new[]{typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.EventDefinition.Types.Priority) }, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.SourceChannelDescription), global::SELNEVO.FFC.Configuration.Format.Protobuf.SourceChannelDescription.Parser, new[]{ "ChannelId", "ChannelByteOrder", "UnitByteOrder", "DataType", "SourceChannelControllerId", "SourceChannelAddress", "SourceChannelId", "HighByte", "Interval" }, null, new[]{typeof(global::SELNEVO.FFC.Configuration.Format.Protobuf.SourceChannelDescription.Types.SourceDataType) }, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
