using EllaLio.Core.Data.Analyzer;
using MITEVEX.Utility.Core;
using System;
using System.Runtime.InteropServices;
using static EllaLio.Core.K1.K1DataStructs;
using static EllaLio.Core.K1.EEpConfigurationTests;

namespace EllaLio.Core.K1
{
  /// <summary>
  /// POC bugtesting the dotnet marshalling bug arrays
  /// </summary>
  public class EEpConfigurationTests : Core.Data.Analyzer.VComBindable
  {
    /// <summary>
    /// A float array on marshalling cause a memory allocation error and terminate! float seems to be fixed size
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct REFORD
    {
      /// <summary>
      /// unid to se if RECORD_STATE record_state or REF_RECORD
      /// it uses first 8 bin of tag_id, so format is 0xNF   where N = 0xA or 0xB (10 or 11) and F=1 or 2
      /// </summary>
      public byte tag_id;
      /// <summary>
      /// array of 2 Oxygen reference
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
      public float[] refO2;
      /// <summary>
      /// 2 byte free
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
      public byte[] free_0;
      /// <summary>
      /// two array of 4
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
      public float[] number_prev;
      /// <summary>
      /// two array of 4
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
      public float[] number_next;
      /// <summary>
      /// Arrays with ByValArray must hold exactly SizeConst elements when marshalled.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
      public byte[] free_1;
      public int reserved;
    } //typedef  __packed REFORD

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BUGARRAY
    {

      /// <summary>
      /// Pack = 1 leaves no padding, so this byte is immediately followed by the float array.
      /// </summary>
      public byte rSet;

      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
      public float[] refO2;

      public float ratio;
      public float ratio1;
      public float ratio2;
      public float ratio3;
      public float ratio4;
      public float ratio5;
      public float ratio6;
      public float ratio7;
      public float ratio8;
      public float ratio9;

      public BUGARRAY(byte i)
      {
        this.rSet = i;
        this.refO2 = new float[] { 1.2f, 2.3f, 3.4f, 4f,5f,6f,7f,8f,9f,0f,1f,2f,3f,4f,5f,6f };
        this.ratio = 2.0f;
        this.ratio1 = 2.0f;
        this.ratio2 = 2.0f;
        this.ratio3 = 2.0f;
        this.ratio4 = 2.0f;
        this.ratio5 = 2.0f;
        this.ratio6 = 2.0f;
        this.ratio7 = 2.0f;
        this.ratio8 = 2.0f;
        this.ratio9 = 33.34567f;
      }
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BUGAFLOAT
    {

      public byte rSet;

      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
      public float[] refO2;

      public float ratio;
      public float ratio1;
      public float ratio2;
      public float ratio3;
      public float ratio4;
      public float ratio5;
      public float ratio6;
      public float ratio7;
      public float ratio8;
      /// <summary>
      /// Same size as BUGARRAY only when SizeConst is 1; at 16 the two layouts differ, and the
      /// constructor sets 1 element.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
      public float[] ratio9;

      public BUGAFLOAT(byte i)
      {
        this.rSet = i;
        this.refO2 = new float[] { 1.2f, 2.3f, 3.4f, 4f, 5f, 6f, 7f, 8f, 9f, 0f, 1f, 2f, 3f, 4f, 5f, 6f };
        this.ratio = 2.0f;
        this.ratio1 = 2.0f;
        this.ratio2 = 2.0f;
        this.ratio3 = 2.0f;
        this.ratio4 = 2.0f;
        this.ratio5 = 2.0f;
        this.ratio6 = 2.0f;
        this.ratio7 = 2.0f;
        this.ratio8 = 2.0f;
        this.ratio9 = new float[] { 33.34567f };
      }
    }


    /// <summary>
    /// The references cards
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct RECORD
    {
      /// <summary>
      /// unid to se if RECORD_STATE record_state or REF_RECORD
      /// it uses first 8 bin of tag_id, so format is 0xNF   where N = 0xA or 0xB (10 or 11) and F=1 or 2
      /// </summary>
      public byte tag_id;
      /// <summary>
      /// array of 2 Oxygen reference
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
      public float[] refO2;
      /// <summary>
      /// 2 byte free
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
      public byte[] free_0;
      public int number_prev;
      public int number_next;
      /// <summary>
      /// 3byte free at the end reserved for future use
      /// </summary>
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
      public byte[] free_1;
      public int reserved;
    } //typedef  __packed RECORD

    private EEPCONFIGURATION _Instance;
    public EEPCONFIGURATION Instance
    {
      get => _Instance;
      set => _Instance = value;
    }

    public EEpConfiguration Copy()
    {
      return new EEpConfiguration(this.ToRawByte<EEPCONFIGURATION>(_Instance));
    }


    /// <summary>
    /// Marshals a zero-filled buffer into T to see whether its layout can be instantiated;
    /// exceptions are logged, not rethrown.
    /// </summary>
    public void Tester<T>()
    {

      int theSize = Marshal.SizeOf<T>();
      byte[] tmp = new byte[theSize];
      IntPtr unmanagedPointer = Marshal.AllocHGlobal(theSize);
      try
      {
        Marshal.Copy(tmp, 0, unmanagedPointer, theSize);
        Logger.E("CREATING CONGIF4 copied size=" + theSize + " type=" + typeof(T));
        T result = Marshal.PtrToStructure<T>(unmanagedPointer);

        Logger.E("CREATING CONGIF6 INSTANCED " + result);

      }
      catch (Exception ex)
      {

        Logger.E("CREATING CONGIF ERR ", ex);
      }
      finally
      {
        Logger.E("CREATING CONGIF9 freeing");
        // Freed in finally so the unmanaged buffer is released even when PtrToStructure throws.
        Marshal.FreeHGlobal(unmanagedPointer);
      }
    }

    public EEpConfigurationTests(byte[] rawData)
    {
      try
      {
        // Serializes BUGAFLOAT and reads it back as BUGARRAY to compare the two layouts; rawData
        // is ignored.
        BUGAFLOAT toFill = new BUGAFLOAT(4);//fixed number
        var raw = this.ToRawByte<BUGAFLOAT>(toFill);
        var string2 = Utility.Stringify(this.ToRawByte<BUGAFLOAT>(toFill));
        Logger.E("BFS=" + string2);
        var remapped = this.FromRawByte<BUGARRAY>(raw);
        Utility.Stringify(this.ToRawByte<K1DataStructs.EEPCFGANALYSIS>(new K1DataStructs.EEPCFGANALYSIS()));
      }
      catch (Exception ex)
      {

        Logger.E("CREATING CONGIF3 globa " + ex);
      }
    }
  }
}
