#pragma warning disable 0414, 1591
#region Designer generated code

using grpc = global::Grpc.Core;
using pbr = global::Google.Protobuf.Reflection;

namespace sw.j1grpc {
  /// <summary>
  /// Holds no per-instance state. The static field and its read-only property are the only data,
  /// and the static constructor is the only place that writes them. Code that needs reflection over
  /// these messages, such as a message type asking for its own descriptor or JSON and text
  /// formatting of those messages, reaches it through Descriptor.
  /// </summary>
  public static class PrinterReflection {

    #region Descriptor
    /// <summary>
    /// Assigned exactly once, at the end of the static constructor, and never reassigned. The
    /// runtime finishes the static constructor before any outside code reads this class. If
    /// building the descriptor throws, the type stays uninitialised, and every later access
    /// rethrows as a TypeInitializationException, not returning null.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Read-only view of the descriptor built in the static constructor. Callers cannot replace it.
    /// Because the constructor has already run by the time the getter is reached, it never returns
    /// the unbuilt default.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the same instance on every call, so descriptors taken from it can be compared by
      // reference within one process.
      get { return descriptor; }
    }
    /// <summary>
    /// Runs once per AppDomain, triggered by the first access to any static member. It works in two
    /// steps that must stay in this order: decode the bytes, then build the descriptor from them.
    /// Reading the three dependency Descriptor properties inside the FromGeneratedCode call runs
    /// their own static constructors first, so those descriptors exist before this one links to
    /// them.
    /// </summary>
    static PrinterReflection() {
      // The pieces are joined before decoding, so the split points between pieces carry no
      // meaning; only the joined text matters. Convert.FromBase64String throws a FormatException
      // if the joined text is not valid base64, which would fail the type initialiser. The
      // resulting bytes are the serialized FileDescriptorProto that FromGeneratedCode parses.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Cg1wcmludGVyLnByb3RvEghqMV9wcm90bxobZ29vZ2xlL3Byb3RvYnVmL2Vt",
            "cHR5LnByb3RvGh5nb29nbGUvcHJvdG9idWYvd3JhcHBlcnMucHJvdG8aEmNv",
            "bW1vbl90eXBlcy5wcm90byKTAQoNUHJpbnRlclN0YXR1cxIPCgdwcmVzZW50",
            "GAEgASgIEg0KBXJlYWR5GAIgASgIEg0KBWVycm9yGAMgASgIEhUKDWVycm9y",
            "X21lc3NhZ2UYBCABKAkSDAoEbmFtZRgFIAEoCRIOCgZzZXJpYWwYBiABKAkS",
            "DgoGc3dfcmV2GAcgASgJEg4KBmh3X3JldhgIIAEoCSI9Cg5TdHJpbmdUZW1w",
            "bGF0ZRIMCgR0ZXh0GAEgASgJEg8KB2NvbnRleHQYAiABKAkSDAoEd3JhcBgD",
            "IAEoCCI/CgxGaWxlVGVtcGxhdGUSEAoIcGF0aG5hbWUYASABKAkSDwoHY29u",
            "dGV4dBgCIAEoCRIMCgR3cmFwGAMgASgIIkIKDFJlbmRlcmVkUGFnZRIMCgR0",
            "ZXh0GAEgASgJEg0KBWVycm9yGAIgASgIEhUKDWVycm9yX21lc3NhZ2UYAyAB",
            "KAkiRQoTUHJpbnRlclRlc3RpbmdTdGF0ZRIUCgxwcmludF9zdGF0dXMYASAB",
            "KA0SGAoQcGFwZXJmZWVkX3N0YXR1cxgCIAEoDSIiChBQcmludEhlYWRlclN0",
            "YXRlEg4KBmhlYWRlchgBIAEoCSI7Cg5Db25maWdCbGVTdGF0ZRIMCgR0eXBl",
            "GAEgASgNEgsKA21hYxgCIAEoCRIOCgZzdGF0dXMYAyABKAgiIgoTUHJpbnRE",
            "ZXZpY2VCbGVTdGF0ZRILCgNtYWMYASABKAkiaQoWUHJpbnREZXZpY2VCbGVF",
            "bGVtZW50cxIOCgZzdGF0dXMYASABKA0SEAoIcmVzZWFyY2gYAiABKAgSLQoE",
            "bGlzdBgDIAMoCzIfLmoxX3Byb3RvLlByaW50RGV2aWNlQmxlRWxlbWVudCJf",
            "ChVQcmludERldmljZUJsZUVsZW1lbnQSDQoFZGV2SWQYASABKA0SDAoEbmFt",
            "ZRgCIAEoCRILCgNtYWMYAyABKAkSDgoGZW5hYmxlGAQgASgIEgwKBHR5cGUY",
            "BSABKA0iWQoQUHJpbnRDb25maWdTdGF0ZRINCgVtb2RlbBgBIAEoDRIUCgxk",
            "YXRldGltZU1vZGUYAiABKA0SDgoGY29waWVzGAMgASgNEhAKCGNvbnRyYXN0",
            "GAQgASgNIioKE1ByaW50QXJjaGl2ZUVsZW1lbnQSEwoLYW5hbHlzaXNfaWQY",
            "ASABKA0iHQoLUHJpbnRTdGF0dXMSDgoGc3RhdHVzGAEgASgNIusBCg9Qcmlu",
            "dFBvcHVwU3RhdGUSEgoKY2FsbGVySXNRchgBIAEoCBIRCglzaG93UG9wdXAY",
            "AiABKAgSFgoOcHJpbnRQb3B1cE1vZGUYAyABKA0SDQoFdGl0bGUYBCABKAkS",
            "GgoSc2hvd1JlYWxUaW1lQnV0dG9uGAUgASgIEhAKCHJlYWxUaW1lGAYgASgJ",
            "EhwKFHNob3dMYXN0U2FtcGxlQnV0dG9uGAcgASgIEhIKCmxhc3RTYW1wbGUY",
            "CCABKAkSGQoRc2hvd0F2ZXJhZ2VCdXR0b24YCSABKAgSDwoHYXZlcmFnZRgK",
            "IAEoCSqvAQoOUHJpbnRQb3B1cE1vZGUSHAoYUFJJTlRfUE9QVVBfTU9ERV9E",
            "RUZBVUxUEAASHgoaUFJJTlRfUE9QVVBfTU9ERV9SRUFMX1RJTUUQARIgChxQ",
            "UklOVF9QT1BVUF9NT0RFX0xBU1RfU0FNUExFEAISHAoYUFJJTlRfUE9QVVBf",
            "TU9ERV9BVkVSQUdFEAMSHwobUFJJTlRfUE9QVVBfTU9ERV9GT1JDRV9MQVNU",
            "EAQy/hkKB1ByaW50ZXISNwoET3BlbhIWLmdvb2dsZS5wcm90b2J1Zi5FbXB0",
            "eRoXLmoxX3Byb3RvLlByaW50ZXJTdGF0dXMSOAoFQ2xvc2USFi5nb29nbGUu",
            "cHJvdG9idWYuRW1wdHkaFy5qMV9wcm90by5QcmludGVyU3RhdHVzEjgKBVJl",
            "c2V0EhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5GhcuajFfcHJvdG8uUHJpbnRl",
            "clN0YXR1cxI8CglHZXRTdGF0dXMSFi5nb29nbGUucHJvdG9idWYuRW1wdHka",
            "Fy5qMV9wcm90by5QcmludGVyU3RhdHVzEkYKElJlbmRlclN0cmluZ1RvUGFn",
            "ZRIYLmoxX3Byb3RvLlN0cmluZ1RlbXBsYXRlGhYuajFfcHJvdG8uUmVuZGVy",
            "ZWRQYWdlEkIKEFJlbmRlckZpbGVUb1BhZ2USFi5qMV9wcm90by5GaWxlVGVt",
            "cGxhdGUaFi5qMV9wcm90by5SZW5kZXJlZFBhZ2USOwoJUHJpbnRQYWdlEhYu",
            "ajFfcHJvdG8uUmVuZGVyZWRQYWdlGhYuajFfcHJvdG8uUmVuZGVyZWRQYWdl",
            "Ek0KE1ByaW50TWVhc3VyZUxpc3RTZXQSHi5qMV9wcm90by5BbmFseXNpc0Rh",
            "dGFFbGVtZW50cxoWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRJNChNQcmludE1l",
            "YXN1cmVMaXN0R2V0EhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5Gh4uajFfcHJv",
            "dG8uQW5hbHlzaXNEYXRhRWxlbWVudHMSUAoaUHJpbnRNZWFzdXJlTGlzdEFm",
            "dGVyUG9wdXASGS5qMV9wcm90by5QcmludFBvcHVwU3RhdGUaFS5qMV9wcm90",
            "by5QcmludFN0YXR1czABEkMKEFByaW50TWVhc3VyZUxpc3QSFi5nb29nbGUu",
            "cHJvdG9idWYuRW1wdHkaFS5qMV9wcm90by5QcmludFN0YXR1czABEk0KGFBy",
            "aW50TWVhc3VyZVFyQWZ0ZXJQb3B1cBIZLmoxX3Byb3RvLlByaW50UG9wdXBT",
            "dGF0ZRoWLmoxX3Byb3RvLlJlbmRlcmVkUGFnZRJACg5QcmludE1lYXN1cmVR",
            "chIWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRoWLmoxX3Byb3RvLlJlbmRlcmVk",
            "UGFnZRJKChFQcmludGVyVGVzdGluZ1NldBIdLmoxX3Byb3RvLlByaW50ZXJU",
            "ZXN0aW5nU3RhdGUaFi5nb29nbGUucHJvdG9idWYuRW1wdHkSSgoRUHJpbnRl",
            "clRlc3RpbmdHZXQSFi5nb29nbGUucHJvdG9idWYuRW1wdHkaHS5qMV9wcm90",
            "by5QcmludGVyVGVzdGluZ1N0YXRlEkEKDlByaW50VGVzdFByaW50EhYuZ29v",
            "Z2xlLnByb3RvYnVmLkVtcHR5GhUuajFfcHJvdG8uUHJpbnRTdGF0dXMwARJB",
            "Cg5QcmludEZlZWRQcmludBIWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRoVLmox",
            "X3Byb3RvLlByaW50U3RhdHVzMAESRAoOUHJpbnRIZWFkZXJTZXQSGi5qMV9w",
            "cm90by5QcmludEhlYWRlclN0YXRlGhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5",
            "EkQKDlByaW50SGVhZGVyR2V0EhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5Ghou",
            "ajFfcHJvdG8uUHJpbnRIZWFkZXJTdGF0ZRJJChNDb25maWdQcmludGVyQmxl",
            "U2V0EhguajFfcHJvdG8uQ29uZmlnQmxlU3RhdGUaGC5qMV9wcm90by5Db25m",
            "aWdCbGVTdGF0ZRJHChNDb25maWdQcmludGVyQmxlR2V0EhYuZ29vZ2xlLnBy",
            "b3RvYnVmLkVtcHR5GhguajFfcHJvdG8uQ29uZmlnQmxlU3RhdGUSTAoWQ29u",
            "ZmlnSW5zdHJ1bWVudEJsZVNldBIYLmoxX3Byb3RvLkNvbmZpZ0JsZVN0YXRl",
            "GhguajFfcHJvdG8uQ29uZmlnQmxlU3RhdGUSSgoWQ29uZmlnSW5zdHJ1bWVu",
            "dEJsZUdldBIWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRoYLmoxX3Byb3RvLkNv",
            "bmZpZ0JsZVN0YXRlEkgKDlByaW50Q29uZmlnU2V0EhouajFfcHJvdG8uUHJp",
            "bnRDb25maWdTdGF0ZRoaLmoxX3Byb3RvLlByaW50Q29uZmlnU3RhdGUSRAoO",
            "UHJpbnRDb25maWdHZXQSFi5nb29nbGUucHJvdG9idWYuRW1wdHkaGi5qMV9w",
            "cm90by5QcmludENvbmZpZ1N0YXRlEkoKEVByaW50RGV2aWNlQmxlU2V0Eh0u",
            "ajFfcHJvdG8uUHJpbnREZXZpY2VCbGVTdGF0ZRoWLmdvb2dsZS5wcm90b2J1",
            "Zi5FbXB0eRJWChhQcmludERldmljZUJsZUVsZW1lbnRHZXQSFi5nb29nbGUu",
            "cHJvdG9idWYuRW1wdHkaIC5qMV9wcm90by5QcmludERldmljZUJsZUVsZW1l",
            "bnRzMAESRAoSUHJpbnREZXZpY2VCbGVFeGl0EhYuZ29vZ2xlLnByb3RvYnVm",
            "LkVtcHR5GhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5Ej0KCkRyYWZ0UHJpbnQS",
            "Fi5nb29nbGUucHJvdG9idWYuRW1wdHkaFS5qMV9wcm90by5QcmludFN0YXR1",
            "czABEj4KDERyYWZ0UXJQcmludBIWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRoW",
            "Lmdvb2dsZS5wcm90b2J1Zi5FbXB0eRJEChFQcmVzc3VyZURpZmZQcmludBIW",
            "Lmdvb2dsZS5wcm90b2J1Zi5FbXB0eRoVLmoxX3Byb3RvLlByaW50U3RhdHVz",
            "MAESQgoPQmxhY2tTbW9rZVByaW50EhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5",
            "GhUuajFfcHJvdG8uUHJpbnRTdGF0dXMwARJDChFCbGFja1Ntb2tlUXJQcmlu",
            "dBIWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRoWLmdvb2dsZS5wcm90b2J1Zi5F",
            "bXB0eRJBCg5BbWJpZW50Q29QcmludBIWLmdvb2dsZS5wcm90b2J1Zi5FbXB0",
            "eRoVLmoxX3Byb3RvLlByaW50U3RhdHVzMAESQgoQQW1iaWVudENvUXJQcmlu",
            "dBIWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRoWLmdvb2dsZS5wcm90b2J1Zi5F",
            "bXB0eRJDChBQcmVzc3VyZUdhc1ByaW50EhYuZ29vZ2xlLnByb3RvYnVmLkVt",
            "cHR5GhUuajFfcHJvdG8uUHJpbnRTdGF0dXMwARJNChNBcmNoaXZlTWVhc3Vy",
            "ZVByaW50Eh0uajFfcHJvdG8uUHJpbnRBcmNoaXZlRWxlbWVudBoVLmoxX3By",
            "b3RvLlByaW50U3RhdHVzMAESTgoVQXJjaGl2ZU1lYXN1cmVRclByaW50Eh0u",
            "ajFfcHJvdG8uUHJpbnRBcmNoaXZlRWxlbWVudBoWLmdvb2dsZS5wcm90b2J1",
            "Zi5FbXB0eRJFChJUZW1wZXJhdHVyZVQxUHJpbnQSFi5nb29nbGUucHJvdG9i",
            "dWYuRW1wdHkaFS5qMV9wcm90by5QcmludFN0YXR1czABEkUKElRlbXBlcmF0",
            "dXJlRFRQcmludBIWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eRoVLmoxX3Byb3Rv",
            "LlByaW50U3RhdHVzMAESQQoOVGlnaHRuZXNzUHJpbnQSFi5nb29nbGUucHJv",
            "dG9idWYuRW1wdHkaFS5qMV9wcm90by5QcmludFN0YXR1czABEkIKEFRpZ2h0",
            "bmVzc1FyUHJpbnQSFi5nb29nbGUucHJvdG9idWYuRW1wdHkaFi5nb29nbGUu",
            "cHJvdG9idWYuRW1wdHkSQwoQVmVudGlsYXRpb25QcmludBIWLmdvb2dsZS5w",
            "cm90b2J1Zi5FbXB0eRoVLmoxX3Byb3RvLlByaW50U3RhdHVzMAESRAoSVmVu",
            "dGlsYXRpb25RclByaW50EhYuZ29vZ2xlLnByb3RvYnVmLkVtcHR5GhYuZ29v",
            "Z2xlLnByb3RvYnVmLkVtcHR5EkIKD0RlcHJlc3N1cmVQcmludBIWLmdvb2ds",
            "ZS5wcm90b2J1Zi5FbXB0eRoVLmoxX3Byb3RvLlByaW50U3RhdHVzMAESQwoR",
            "RGVwcmVzc3VyZVFyUHJpbnQSFi5nb29nbGUucHJvdG9idWYuRW1wdHkaFi5n",
            "b29nbGUucHJvdG9idWYuRW1wdHkSRQoNUHJpbnRQb3B1cEdldBIZLmoxX3By",
            "b3RvLlByaW50UG9wdXBTdGF0ZRoZLmoxX3Byb3RvLlByaW50UG9wdXBTdGF0",
            "ZUIzChNpdC5zZWl0cm9uLmoxLnByb3RvQgxQcm90b1ByaW50ZXJIA1ABqgIJ",
            "c3cuajFncnBjYgZwcm90bzM="));
      // The dependency array is checked against the dependency names recorded in the bytes, in
      // order, and a mismatch makes the build throw. The file-level GeneratedClrTypeInfo gives the
      // top-level enum (PrintPopupMode), no extensions, and one entry per top-level message in the
      // same order as the descriptor lists them. In each entry, the property names pair with the
      // message's fields by position: PrinterStatus's "Present" maps to its first field and
      // "HwRev" to its eighth. The four trailing nulls mean no oneofs, nested enums, extensions or
      // nested messages.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::sw.j1grpc.CommonTypesReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::sw.j1grpc.PrintPopupMode), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::sw.j1grpc.PrinterStatus), global::sw.j1grpc.PrinterStatus.Parser, new[]{ "Present", "Ready", "Error", "ErrorMessage", "Name", "Serial", "SwRev", "HwRev" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::sw.j1grpc.StringTemplate), global::sw.j1grpc.StringTemplate.Parser, new[]{ "Text", "Context", "Wrap" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::sw.j1grpc.FileTemplate), global::sw.j1grpc.FileTemplate.Parser, new[]{ "Pathname", "Context", "Wrap" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::sw.j1grpc.RenderedPage), global::sw.j1grpc.RenderedPage.Parser, new[]{ "Text", "Error", "ErrorMessage" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::sw.j1grpc.PrinterTestingState), global::sw.j1grpc.PrinterTestingState.Parser, new[]{ "PrintStatus", "PaperfeedStatus" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::sw.j1grpc.PrintHeaderState), global::sw.j1grpc.PrintHeaderState.Parser, new[]{ "Header" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::sw.j1grpc.ConfigBleState), global::sw.j1grpc.ConfigBleState.Parser, new[]{ "Type", "Mac", "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::sw.j1grpc.PrintDeviceBleState), global::sw.j1grpc.PrintDeviceBleState.Parser, new[]{ "Mac" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::sw.j1grpc.PrintDeviceBleElements), global::sw.j1grpc.PrintDeviceBleElements.Parser, new[]{ "Status", "Research", "List" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::sw.j1grpc.PrintDeviceBleElement), global::sw.j1grpc.PrintDeviceBleElement.Parser, new[]{ "DevId", "Name", "Mac", "Enable", "Type" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::sw.j1grpc.PrintConfigState), global::sw.j1grpc.PrintConfigState.Parser, new[]{ "Model", "DatetimeMode", "Copies", "Contrast" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::sw.j1grpc.PrintArchiveElement), global::sw.j1grpc.PrintArchiveElement.Parser, new[]{ "AnalysisId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::sw.j1grpc.PrintStatus), global::sw.j1grpc.PrintStatus.Parser, new[]{ "Status" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::sw.j1grpc.PrintPopupState), global::sw.j1grpc.PrintPopupState.Parser, new[]{ "CallerIsQr", "ShowPopup", "PrintPopupMode", "Title", "ShowRealTimeButton", "RealTime", "ShowLastSampleButton", "LastSample", "ShowAverageButton", "Average" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code
