/*
 * Holds one sensor's calibration record as a packed EEPROM struct and converts it to and from a
 * 26-character label. GetEncodedLabel writes the serial number as 8 characters, then packs a
 * header byte and selected raw bytes into 5-bit symbols looked up in K1_LABEL_MAP. The tag
 * constructor reverses this: it rebuilds a 42-byte image, leaving bytes the label does not carry
 * at 0xff, and checks the decoded CRC against one recomputed by UpdateCRC. Every property reads or
 * writes the wrapped struct directly, so after an edit the CRC is stale until UpdateCRC runs, as
 * MarkForRemoval does.
 */
using EllaLio.Core.Data.Analyzer;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using static EllaLio.Core.K1.K1DataStructs;

namespace EllaLio.Core.K1
{
  /// <summary>
  /// The calibration coefficient stored in sensor EEPROM
  /// </summary>
  public class EEpCalSenCalib : Core.Data.Analyzer.VComBindable
  {

    /// <summary>
    /// Marshal instance
    /// </summary>
    private EEPCALSENCALIB _Instance;

    public uint SerialNumber
    {
      get => _Instance.sn;
      set { _Instance.sn = value; }
    }

    public float ParA
    {
      get => _Instance.parA;
      set { _Instance.parA = value; }
    }

    public float ParB
    {
      get => _Instance.parB;
      set { _Instance.parB = value; }
    }

    public float ParC
    {
      get => _Instance.parC;
      set { _Instance.parC = value; }
    }

    public float ParD
    {
      get => _Instance.parD;
      set { _Instance.parD = value; }
    }

    public SensorCode Code
    {
      get => _Instance.code;
      set { _Instance.code = value; }
    }

    public SensorModel Model
    {
      get => _Instance.model;
      set { _Instance.model = value; }
    }

    public byte Status
    {
      get => _Instance.status;
      set { _Instance.status = value; }
    }

    public byte Version
    {
      get => _Instance.version;
      set { _Instance.version = value; }
    }

    public byte Initialized
    {
      get => _Instance.initialized;
      set { _Instance.initialized = value; }
    }

    public ushort CRC
    {
      get => _Instance.crc;
      set { _Instance.crc = value; }
    }

    public EEpCalSenCalib()
    {
      // Every byte starts at 0xff before marshalling, so fields not set afterwards keep all-ones
      // values; only Version and Initialized are then given their own values.
      var values = new byte[Marshal.SizeOf(typeof(EEPCALSENCALIB))];
      for(int i = 0; i < values.Length; i++)
      {
        values[i] = 0xff;
      }
      Constructor(values);
      _Instance.version = K1Constants.EEPCALSENCALIB_VERSION;
      _Instance.initialized = K1Constants.PATTERN;

    }
    public EEpCalSenCalib(byte[] rawData) { Constructor(rawData); }
    public EEpCalSenCalib(string tag) {

      // The first 8 characters carry the serial number; each remaining character is a label
      // symbol, turned into its index in K1_LABEL_MAP written as 5 bits.
      var sn = EllaLio.Core.Data.Analyzer.DataStructsFunctions.TracciabilitàPatchToDecimal(tag.Substring(0, 8));
      tag = tag.Substring(8);
      string encodedTag = "";
      for (int i = 0; i < tag.Length; i++)
      {
        var tagEC = K1DataStructs.K1_LABEL_MAP.IndexOf(tag[i]);
        
        encodedTag += Convert.ToString(tagEC, 2).PadLeft(5, '0');
      }
      
      
      // 42 bytes is the struct size GetEncodedLabel requires; any byte the label does not carry
      // stays 0xff.
      var decodedTag = new byte[42];
      for (int i = 0; i < decodedTag.Length; i++)
        decodedTag[i] = 0xff;
      List < byte > toBeDec = new List<byte>();

      string pattern = "";
      for(int i = 0;i<encodedTag.Length;i++)
      {
        pattern += encodedTag[i];
        // Every 8 bits emit one byte, and trailing bits short of a full byte are dropped. A
        // 26-character label leaves 18 symbols, which is 90 bits, giving 11 bytes and 2 unused
        // bits.
        if(i>0 && (i+1) % (8) == 0)
        {
          byte utf = Convert.ToByte(pattern, 2);
          toBeDec.Add(utf);
          pattern = "";
        }
      }
      //Remove pattern header
      toBeDec.RemoveAt(0);

      // Byte order mirrors GetEncodedLabel. After the dropped header come raw bytes 40-41 (the two
      // bytes UpdateCRC leaves out of its checksum), then 20-23, then 4-7.
      decodedTag[40] = toBeDec[0];
      toBeDec.RemoveAt(0);
      decodedTag[41] = toBeDec[0];
      toBeDec.RemoveAt(0);

      decodedTag[20] = toBeDec[0];
      toBeDec.RemoveAt(0);
      decodedTag[21] = toBeDec[0];
      toBeDec.RemoveAt(0);
      decodedTag[22] = toBeDec[0];
      toBeDec.RemoveAt(0);
      decodedTag[23] = toBeDec[0];
      toBeDec.RemoveAt(0);
      // Only bytes 4-7 fit in the 11 decoded bytes, so 8-19 stay 0xff even though the encoder
      // starts from all of 4-19.
      int j = 4;
      for (int i = 0; i < 4; i++)
      {
        
        decodedTag[j++] = toBeDec[i];
      }
      // Bytes 0-3 take the serial number in BitConverter's machine byte order.
      byte[] bSN = BitConverter.GetBytes(sn);
      decodedTag[0] = bSN[0];
      decodedTag[1] = bSN[1];
      decodedTag[2] = bSN[2];
      decodedTag[3] = bSN[3];
      // Byte 24 gets K1Constants.PATTERN, the same value the default constructor gives
      // Initialized.
      decodedTag[24] = K1Constants.PATTERN;
      Logger.DS("EEP.Decode", decodedTag);
      Constructor(decodedTag);
      // The CRC decoded from the label is kept and then recomputed over the rebuilt image with
      // FLEX_ID_PSW. The recomputed value also covers the 0xff and PATTERN bytes filled in above,
      // and any mismatch throws.
      var readedCRC = CRC;
      UpdateCRC(EllaLio.Core.Communication.CommunicationUtils.FLEX_ID_PSW);
      Logger.DS("EEP.Constructed(CRC=" + readedCRC + ")(UpdatedCRC=" + CRC + ")", ToRawByte());
      if (readedCRC != CRC)
        throw new Exception("CRC corrupted: decodedCRC=" + readedCRC + " != " + CRC + "(updated). RAW: " + Utility.Stringify(ToRawByte()));
    }
    private void Constructor(byte[] rawData) { _Instance = FromRawByte<EEPCALSENCALIB>(rawData); }
    public byte[] ToRawByte() { return ToRawByte(_Instance); }

    /// <summary>
    /// Calculate the CRC respect Seriale number and all cocfficients and settings
    /// </summary>
    /// <param name="pwd"></param>
    public void UpdateCRC(string pwd) 
    {
      // For the 42-byte struct the checksum covers bytes 0-39; the trailing two bytes are left
      // out, and the result is stored in crc.
      var toNotCalculate = Marshal.SizeOf(_Instance) - sizeof(ushort);
      byte[] buffer = new byte[toNotCalculate];
      Array.Copy(ToRawByte(), 0, buffer, 0, buffer.Length);
      _Instance.crc = Core.Communication.CommunicationUtils.CalcCRC(buffer, pwd, 0);
    }
    /// <summary>
    /// Calculate the K1type label content form serial number and coefficients
    /// </summary>
    /// <returns></returns>
    public string GetEncodedLabel()
    {
      // The serial number becomes the first 8 label characters, zero-padded and upper-cased.
      var codedSN = EllaLio.Core.Data.Analyzer.DataStructsFunctions.TracciabilitàPatchToString8(SerialNumber).PadLeft(8,'0').ToUpperInvariant();
      string inBin = "";
      var rawData = ToRawByte();
      Logger.DS("EEP.Encode", rawData);
      if (rawData.Length != 42)
        throw new Exception("Wrong length EEpCalSenCalib:" + rawData.Length + " != " + 42);
      List< byte> to5bit = new List<byte>();
      // version... always 26
      to5bit.Add(26);
      
      //Calculate pratA, metric MSB... parD metric LSB
      to5bit.Add(rawData[40]);
      to5bit.Add(rawData[41]);
      to5bit.Add(rawData[20]);
      to5bit.Add(rawData[21]);
      to5bit.Add(rawData[22]);
      to5bit.Add(rawData[23]);
      // extend pattern from 7->9 to fit 5 bits interval
      for (int i = 4; i < 20; i++)
        to5bit.Add(rawData[i]);

      // now all as 8 bit binary representation
      for (int i = 0; i < to5bit.Count; i++)
      {
        // The 23 bytes (header, 40-41, 20-23, 4-19) become 184 bits here.
        var wholeDs8 = Convert.ToString(to5bit[i], 2).PadLeft(8, '0');
        inBin += wholeDs8;
      }
      // translation every 5bit
      string final = "";
      // Bits are cut into 5-bit groups, and each group indexes K1_LABEL_MAP. The last group has
      // only 4 bits and is padded with '1', so 184 bits give 37 symbols.
      string blocco = "";
      // every 5 bit
      for (int i = 0; i < inBin.Length; i++)
      {
        blocco += inBin[i];
        if(i>0)
          if (((i + 1) % (5) == 0) || i == inBin.Length - 1)
          {
            // last bit
            if(blocco.Length != 5)
            {
              blocco = blocco.PadRight(5, '1');
            }
            var chars = Convert.ToByte(blocco, 2);
            final += K1DataStructs.K1_LABEL_MAP[chars];
            blocco = "";
          }
      }

      // 8 serial characters plus 37 symbols make 45. Remove keeps the first 26, so 18 symbols
      // survive, covering the header and raw bytes 40-41, 20-23 and 4-7 only.
      return (codedSN + final).Remove(26);
    }
    /// <summary>
    /// To string util for logging
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      return "S/N:" + SerialNumber + " " + Code + " " + Model + " S:0x" + Status.ToString("X2") + " CRC=0x" + CRC.ToString("X4");
    }

    /// <summary>
    /// Return equals
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public override bool Equals(object obj)
    {
      if (obj == null || GetType() != obj.GetType())
      {
        return false;
      }
      // Compares the wrapped structs with the struct's own Equals rather than comparing the
      // wrapper objects by reference.
      return _Instance.Equals(((EEpCalSenCalib)obj)._Instance);
    }
    /// <summary>
    /// Return HashCode
    /// </summary>
    /// <returns></returns>
    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    /// <summary>
    /// Preparse the coded tag to return the necessary length
    /// </summary>
    /// <param name="tag"></param>
    /// <returns></returns>
    public static int PreparseLength(string tag)
    {
      // Decodes only the first 8 bits after the serial characters and returns that header byte;
      // for labels from GetEncodedLabel it is 26, matching the label length. Any exception, such
      // as a tag shorter than 8 characters, yields 0, as does a tag with fewer than 8 bits after
      // the serial.
      try
      {
        tag = tag.Substring(8);
        string encodedTag = "";
        for (int i = 0; i < tag.Length; i++)
        {
          var tagEC = K1DataStructs.K1_LABEL_MAP.IndexOf(tag[i]);

          encodedTag += Convert.ToString(tagEC, 2).PadLeft(5, '0');
        }


        List<byte> toBeDec = new List<byte>();

        string pattern = "";
        for (int i = 0; i < encodedTag.Length; i++)
        {
          pattern += encodedTag[i];
          if (i > 0 && (i + 1) % (8) == 0)
          {
            var len = Convert.ToByte(pattern, 2);
            return len;
          }
        }
      }
      catch { }
      return 0;//useless table sens serial = ZERO must be skipped!
    }
    /// <summary>
    /// Marked this sens as useless because serial=ZERO, will be skipped!
    /// </summary>
    public void MarkForRemoval()
    {
      // Recomputing the CRC after changing Code keeps the record consistent with the checksum the
      // tag constructor verifies.
      Code = SensorCode.CODE_INVALID;
      UpdateCRC(Core.Communication.CommunicationUtils.FLEX_ID_PSW);
    }

  }
}
