/*
 * Builds a logo EEPROM record either by decoding a raw byte buffer or by parsing a C header that
 * declares the logo array. The parsing path reads two dimensions and then the comma-separated hex
 * bitmap. It fills a struct-sized buffer with 0xFF, decodes it, overwrites the fields with
 * defaults and the parsed data, and finally recomputes the CRC over the serialized record.
 */
using EllaLio.Core.Communication;
using EllaLio.Core.Data.Analyzer;

using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;


using static EllaLio.Core.K1.K1DataStructs;

namespace EllaLio.Core.K1
{
    public class EEpLogo : VComBindable
    {
        EEPLOGO _Instance;

        /// <summary>
        /// Inizializza un logo partendo dall'analisi del file di output CM7 di compilazione ogni volta
        /// definito da BUILD. Tra le parentesi {} seguenti c'è l'array. Il file da leggere è:
        /// eepLogo.h
        /// </summary>
        /// <param name="pathToSymFile">File di simulazione nel quale viene messo il logo in base a come definito qui</param>
        public EEpLogo(string pathToSymFile)
        {
            string EEPLogo = System.IO.File.ReadAllText(pathToSymFile);
            // The dimensions must come first, as a '{{X, Y}' group; if '{{' is missing, IndexOf
            // returns -1 and Substring throws. For '{{128, 64}' the trimmed header is '128, 64',
            // which gives logoDimX 128 and logoDimY 64; a value over 255 fails byte.Parse.
            int index = EEPLogo.IndexOf("{{");
            EEPLogo = EEPLogo.Substring(index);
            index = EEPLogo.IndexOf("}");

            string header = EEPLogo.Remove(index).Trim('{', '}');
            byte logoDimX = byte.Parse(header.Split(',')[0].Trim());
            byte logoDimY = byte.Parse(header.Split(',')[1].Trim());

            EEPLogo = EEPLogo.Substring(index);

            index = EEPLogo.IndexOf("{");
            EEPLogo = EEPLogo.Substring(index).Trim('{', '}', ',');

            // Without the Singleline option the pattern matches only within one line, so comments
            // are removed before newlines are stripped. Because the pattern is greedy, it also
            // deletes any text between two comments on the same line.
            Regex reg = new Regex(@"\/\*.*\*\/");
            EEPLogo = reg.Replace(EEPLogo, "");

            EEPLogo = EEPLogo.Replace("\r", "");
            EEPLogo = EEPLogo.Replace("\n", "");
            EEPLogo = EEPLogo.Replace(" ", "");
            EEPLogo = EEPLogo.Replace("0x", "");
            EEPLogo = EEPLogo.Replace("}", "");
            EEPLogo = EEPLogo.Replace("{", "");


            String[] bitmap = EEPLogo.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
            // More than 2048 entries are rejected, while fewer leave the remaining logo bytes at
            // zero. An entry of more than two hex digits makes byte.Parse throw.
            if (bitmap.Length > 2048)
            {
                throw new System.Exception("Lunghezza logo errata: " + bitmap.Length);
            }

            byte[] logo = new byte[2048];

            for (int i = 0; i < bitmap.Length; i++)
            {
                logo[i] = Byte.Parse(bitmap[i], System.Globalization.NumberStyles.HexNumber);
            }

            var rawData = new byte[System.Runtime.InteropServices.Marshal.SizeOf(typeof(EEPLOGO))];
            // Any field not assigned below keeps the 0xFF bytes from this buffer.
            for (int i = 0; i < rawData.Length; i++) rawData[i] = 0xFF;
            Constructor(rawData);

            _Instance.version = K1Constants.EEPLOGO_VERSION;
            _Instance.initialized = K1Constants.PATTERN;
            _Instance.logoDimX = logoDimX;
            _Instance.logoDimY = logoDimY;
            _Instance.logo = logo;
            _Instance.snFamily = 0; // Default 0
            _Instance.text = new EEPLOGOTEXT();
            _Instance.dealer = DEALER_ENUM.DEALER_GALRELIA;
            _Instance.mode = LogoModeEnum.LOGO_MODE_OFF;
            _Instance.status = 0;

            // This call must come after every field is set, because the CRC covers the serialized
            // record.
            UpdateCRC();
        }

        void Constructor(byte[] rawData)
        {
            _Instance = FromRawByte<EEPLOGO>(rawData);
        }

        public EEpLogo(byte[] rawData)
        {
            // When rawData is null, _Instance stays at its default value.
            if (rawData != null)
            {
                this.Constructor(rawData);
            }
        }

        public byte[] ToRawByte()
        {
            return ToRawByte<EEPLOGO>(_Instance);
        }

        /// <summary>
        /// Ricalcola il CRC del record.
        /// </summary>
        void UpdateCRC()
        {
            // Serializes the record and uses all but its last two bytes as the CRC input; those
            // two bytes are the trailing crc16 slot.
            byte[] singleBuf = new byte[System.Runtime.InteropServices.Marshal.SizeOf(_Instance) - 2];
            System.Array.Copy(ToRawByte(), 0, singleBuf, 0, singleBuf.Length); // Senza CRC finale

            _Instance.crc16 = CommunicationUtils.CalcCRC(singleBuf, CommunicationUtils.CRC_FLASH_DATA, 0);
        }
    }
}
