/*
 * Keeps a DataStructs.VCOM_VERSION_SYSTEM_T value holding hardware, firmware, bootloader and
 * product code data, and exposes it as display-annotated properties and as raw bytes. An instance
 * can be built empty, from a raw buffer, or by .NET serialization. Serialization stores the whole
 * struct as one byte array under the key "Raw": GetObjectData writes it and the special
 * constructor reads it. Copy goes through the same raw form.
 */
using EllaLio.Core.Data;
using EllaLio.Core.Data.Utils;

using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System;

namespace EllaLio.Core.Data.Analyzer;

[Serializable]
public class VComVersionSystemT : VComBindable, ISerializable
{
    private DataStructs.VCOM_VERSION_SYSTEM_T instance;

    public VComVersionSystemT()
    {
        instance.hardware.cpu_board = instance.hardware.mother_board = 0;
        // The empty constructor sizes each byte array: 2 free bytes, 5 bytes for an "x.x.x"
        // version, 7 for an "x.x.x.x" protocol and 12 for the product code.
        instance.free_0 = new byte[2];
        instance.firmware.version = new byte[5];  // "x.x.x"
        instance.firmware.protocol = new byte[7]; // "x.x.x.x"
        instance.firmware.crc = 0;
        instance.bootloader.version = new byte[5];  // "x.x.x"
        instance.bootloader.protocol = new byte[7]; // "x.x.x.x"
        instance.bootloader.crc = 0;
        instance.product_code = new byte[12];
    }

    public VComVersionSystemT(byte[] rawData)
    {
        instance = FromRawByte<DataStructs.VCOM_VERSION_SYSTEM_T>(rawData);
    }

    #region ISerializable Members
    // The special constructor is used to deserialize values.
    public VComVersionSystemT(SerializationInfo info, StreamingContext ctxt)
    {
        // Reset the property value using the GetValue method.
        byte[] a1 = (byte[])info.GetValue("Raw", typeof(byte[]));
        // Reads back the array stored under "Raw". The key must match the one written in
        // GetObjectData, or GetValue throws.
        instance = FromRawByte<DataStructs.VCOM_VERSION_SYSTEM_T>(a1);
    }

    [Description("Get the Hardware from AA")]
    [Display(Name = "Hardware", Order = 1), ReadOnly(true)]
    public DataStructs.VERSION_HW Hardware { get => instance.hardware; set => instance.hardware = value; }

    [Description("Get the Firmware Version")]
    [Display(Name = "Firmware", Order = 2), ReadOnly(true)]
    public DataStructs.VERSION_FW Firmware { get => instance.firmware; set => instance.firmware = value; }

    [Description("Get the Bootloader Version")]
    [Display(Name = "Bootloader", Order = 3), ReadOnly(true)]
    public DataStructs.VERSION_FW Bootloader { get => instance.bootloader; set => instance.bootloader = value; }

    /// <summary>
    /// The string views read the same buffers as Firmware and Bootloader, through HexUtils. They
    /// have no setters, so changes go through the struct-valued properties.
    /// </summary>
    [Description("Get the Firmware Version")]
    [Display(Name = "Firmware", Order = 2), ReadOnly(true)]
    public string FirmwareS { get => HexUtils.GetString4Class(instance.firmware.version); }

    [Description("Get the Firmware Protocol Version")]
    [Display(Name = "Firmware Protocol version", Order = 3), ReadOnly(true)]
    public string FirmwareProtoS { get => HexUtils.GetString4Class(instance.firmware.protocol); }

    [Description("Get the Bootloader Version")]
    [Display(Name = "Bootloader", Order = 4), ReadOnly(true)]
    public string BootloaderS { get => HexUtils.GetString4Class(instance.bootloader.version); }

    [Description("Get the Bootloader Protocol Version")]
    [Display(Name = "Bootloader Protocol version", Order = 5), ReadOnly(true)]
    public string BootloaderProtoS { get => HexUtils.GetString4Class(instance.bootloader.protocol); }

    [Description("Get the ProductCode")]
    [Display(Name = "ProductCode", Order = 6), ReadOnly(true)]
    public string ProductCodeS { get => HexUtils.GetString4Class(instance.product_code); }

    /// <summary>
    /// The getter returns the struct's own array, not a copy, so writing into the returned bytes
    /// changes this object. The setter stores the given array without checking its length.
    /// </summary>
    [Description("Get the ProductCode")]
    [Display(Name = "ProductCode", Order = 7), ReadOnly(true)]
    public byte[] ProductCode { get { return instance.product_code; } set { instance.product_code = value; } }


  //==============================================================================
  public byte[] ToRawByte()
  {
    return (byte[])base.ToRawByte<DataStructs.VCOM_VERSION_SYSTEM_T>(instance);
  }

  public VComVersionSystemT Copy()
  {
    // Non-virtual copy, rebuilt from the raw bytes that ToRawByte produces.
    return new VComVersionSystemT(ToRawByte());
  }

        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            // Stores the whole struct as one byte array; the constructor taking SerializationInfo
            // reads it back under the same key.
            info.AddValue("Raw", ToRawByte());
        }
    #endregion
}
