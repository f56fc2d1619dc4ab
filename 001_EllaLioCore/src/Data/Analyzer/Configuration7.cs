/*
 * Wraps a CONFIGURATION_7 struct parsed from raw bytes, with no field accessors; ToRawByte
 * re-encodes it, and Copy builds a new wrapper from those bytes.
 */
using static EllaLio.Core.Data.Analyzer.DataStructs;
using DataStructsFunctions = EllaLio.Core.Data.Analyzer.DataStructsFunctions;

namespace EllaLio.Core.Data.Analyzer;

public class Configuration7 : VComBindable
{
    private CONFIGURATION_7 instance;

    public Configuration7(byte[] rawData)
    {
        instance = this.FromRawByte<CONFIGURATION_7>(rawData);
    }
    public byte[] ToRawByte() => this.ToRawByte<CONFIGURATION_7>(instance);

    public Configuration7 Copy() => new Configuration7(ToRawByte());
}
