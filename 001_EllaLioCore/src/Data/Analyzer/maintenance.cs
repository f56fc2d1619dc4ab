/*
 * Exposes the analyzer's maintenance block, parsed from raw bytes into a DataStructs.MAINTENANCE
 * value, as bindable properties that read and write its fields directly. Setters change only this
 * in-memory value; the changes reach bytes only when ToRawByte packs it again. The ID-number
 * strings are converted through HexUtils, and Copy produces a separate instance by round-tripping
 * through the raw bytes.
 */
using System;

using EllaLio.Core.Data.Utils;

namespace EllaLio.Core.Data.Analyzer
{
    /// <summary>
    /// MAINTENANCE Prototipe
    /// This class wraps the DataStructs structure to GUI data binding
    /// </summary>
    public class Maintenance : VComBindable
    {
        // Raw data instance host
        DataStructs.MAINTENANCE instance;

        public Maintenance(byte[] rawData)
        {
            instance = FromRawByte<DataStructs.MAINTENANCE>(rawData);
        }

        public Byte Pattern
        {
            get { return instance.pattern; }
            set { instance.pattern = value; }
        }
        public Byte Version
        {
            get { return instance.version; }
            set { instance.version = value; }
        }
        public UInt16 MemoryOK
        {
            get { return instance.memory_ok; }
            set { instance.memory_ok = value; }
        }

        /// <summary>
        /// VC_me_work_time
        /// </summary>
        public Int32 WorkTime
        {
            // WorkTime and WorkTimePartial map to separate fields, work_time and
            // work_time_partial.
            get { return instance.work_time; }
            set { instance.work_time = value; }
        }

        public Int32 PrinterRows
        {
            // Named PrinterRows but backed by the printer_step field.
            get { return instance.printer_step; }
            set { instance.printer_step = value; }
        }
        public UInt16 WdtForm
        {
            get { return instance.wdt_form; }
            set { instance.wdt_form = value; }
        }
        public UInt16 WdtCmd
        {
            get { return instance.wdt_cmd; }
            set { instance.wdt_cmd = value; }
        }
        public Byte WdtState
        {
            get { return instance.wdt_state; }
            set { instance.wdt_state = value; }
        }

        public DataStructs.DATE Date
        {
            get { return instance.date; }
            set { instance.date = value; }
        }

        public Byte Reminder
        {
            get { return instance.reminder; }
            set { instance.reminder = value; }
        }
        public Byte Notice
        {
            get { return instance.notice; }
            set { instance.notice = value; }
        }
        public Byte Day
        {
            // Day, Month and Year edit single fields of the nested date, while Date reads or
            // replaces the whole date value.
            get { return instance.date.day; }
            set { instance.date.day = value; }
        }
        public Byte Month
        {
            get { return instance.date.mth; }
            set { instance.date.mth = value; }
        }
        public Byte Year
        {
            get { return instance.date.yer; }
            set { instance.date.yer = value; }
        }

        public DataStructs.IDN_ZIV_CODE ZIV
        {
            get { return instance.ziv_code; }
            set { instance.ziv_code = value; }
        }

        /// <summary>
        /// The three ID-number strings are read and written through HexUtils against the fields of
        /// ziv_code, so they stay consistent with the ZIV property.
        /// </summary>
        public String IDNumberManufacturer
        {
            get { return HexUtils.GetString4Class(this.instance.ziv_code.idn_manuf); }
            set { HexUtils.SetString4Class(value, this.instance.ziv_code.idn_manuf, 0xFF); }
        }

        public String IDNumberProdCode
        {
            get { return HexUtils.GetString4Class(this.instance.ziv_code.idn_prod_code); }
            set { HexUtils.SetString4Class(value, this.instance.ziv_code.idn_prod_code, 0xFF); }
        }

        public String IDNumberSerial
        {
            get { return HexUtils.GetString4Class(this.instance.ziv_code.idn_sernum); }
            set { HexUtils.SetString4Class(value, this.instance.ziv_code.idn_sernum, 0xFF); }
        }

        public Int32 WorkTimePartial
        {
            get { return instance.work_time_partial; }
            set { instance.work_time_partial = value; }
        }

        public Byte[] ToRawByte()
        {
            // Packs the current value, including every setter change, back into bytes.
            return ToRawByte<DataStructs.MAINTENANCE>(instance);
        }

        public Maintenance Copy()
        {
            // Round-trips through ToRawByte so the copy is parsed from bytes rather than built
            // from this object's fields.
            return new Maintenance(ToRawByte());
        }
    }//class
}//namespace
