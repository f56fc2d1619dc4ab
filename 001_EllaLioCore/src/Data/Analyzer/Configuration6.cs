/*
 * Abstract block holding an analysis list and a report list as byte arrays; GetObjectData
 * serializes only the ToRawByte bytes, under the key "Raw".
 */
using static EllaLio.Core.Data.Analyzer.DataStructs;
using DataStructsFunctions = EllaLio.Core.Data.Analyzer.DataStructsFunctions;
using System;
using System.Runtime.Serialization;

namespace EllaLio.Core.Data.Analyzer;

[Serializable()]
public abstract class Configuration6 : VComBindable, ISerializable
{
    public abstract byte[] AnalysisList { get; set; }
    public abstract byte[] ReportList { get; set; }

    public abstract byte[] ToRawByte();
    public abstract Configuration6 Copy();

    /// <inheritdoc />
    public void GetObjectData(SerializationInfo info, StreamingContext ctxt) => info.AddValue("Raw", this.ToRawByte());
}
