using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace EllaLio.Sensors
{
    /// <summary>
    /// Classe per decodificare QR code
    /// </summary>
    public class BarcodeDecoder
    {
        List<BarcodeFormat> _Formats;

        /// <summary>
        /// Costruttore del decoder del QR.
        /// Accetta una lista di QR Format (per semplicità di stringa);<br />
        /// es:    'SNnnAAADnCKnnND10',          'SN04AAD0CK00ND08',     'SN02'
        /// Se non è inserito nessun formato valido si usa il fallback 'SN09'
        /// </summary>
        /// <param name="formats">QR format</param>
        public BarcodeDecoder(params string[] formats)
        {
            // Formats are tried in the order given, so the first one whose IsValid accepts a code
            // wins; put stricter formats before a "**" format.
            _Formats = new List<BarcodeFormat>();
            // Inserisce tutti i formati validi
            for (int i = 0; i < formats?.Length; i++)
            {
                // Null, empty or whitespace-only entries are skipped, so passing only blanks ends
                // in the "SN09" fallback below.
                if (!string.IsNullOrWhiteSpace(formats[i]))
                    _Formats.Add(new BarcodeFormat(formats[i]));
            }
            // Se non inserito nessun formato legge il SN a 9
            if(_Formats.Count == 0)
            {
                Log.E(null, "Nessun formato valido in {Formats}", string.Join(",", formats ?? Array.Empty<string>()));
                // Fallback: a nine-digit serial at position zero, so only codes exactly nine
                // characters long are accepted.
                _Formats.Add(new BarcodeFormat($"SN09"));
            }
        }

        /// <summary>
        /// Controlla che il codice a barre sia di un formato gradito
        /// </summary>
        /// <param name="qr">QR</param>
        /// <returns>Formato</returns>
        /// <exception cref="Exception">Formato non valido</exception>
        BarcodeFormat ValidFormat(string qr)
        {
            // Scasa ogni formato fino a che ne trova uno valido
            foreach (var format in _Formats)
            {
                // A "**" format accepts any input, even null, so any format after it is never
                // reached.
                if (format.IsValid(qr))
                {
                    return format;
                }

            }
            Log.E(null, "{QR} ha lunghezza non corretta", qr);
            // Every public reader calls this, so an undecodable code throws here rather than
            // returning a default.
            throw new Exception($"'{qr}' non decodificabile con i formati '{string.Join(",", _Formats.Select(f => f.FormatString).ToArray())}'");

        }

        /// <summary>
        /// Formato riconosciuto del barcode
        /// </summary>
        /// <param name="qr">Qr code</param>
        /// <returns>codice formato del QR Code</returns>
        public string Format(string qr)
        {
            return ValidFormat(qr).FormatString;
        }
        /// <summary>
        /// In teoria questi sono 9 zeri nel caso non ci siano ma poi dopo possibile che il chimico sottragga un milione (da retrocompatibilità con vecchi modelli)
        /// </summary>
        /// <param name="qr">barcode</param>
        /// <returns>Seriale per il chimico</returns>
        public uint SerialNumberForChemist(string qr)
        {
            // Isolo il se le cifre del seriale (8 di norma, con adder fino a 9)
            var serial = qr.Substring(ValidFormat(qr).SerialPosition, ValidFormat(qr).SerialLength);

            // Parsing through long lets a nine-digit serial fit; a negative or oversized value
            // wraps when cast to uint instead of failing.
            uint serialU = (uint)long.Parse(serial);

            // ValidFormat runs again on each access, repeating the whole format scan; the result
            // is the same each time.
            if (ValidFormat(qr).Adder > 0)
            {
                // Example: with adder 11 and serial "00001234", the result is 1234 + 11 * 1000000
                // = 11001234.
                serialU += ValidFormat(qr).Adder * 1000000;
                Log.I("Using manuf s/n:" + serialU + " out of " + serial + ", adder: " + ValidFormat(qr).Adder);

            }
            return serialU;
        }
        /// <summary>
        /// Seriale per j1-talkinstrument
        /// Può restituire anche una stringa
        /// </summary>
        /// <param name="qr">Qr code</param>
        /// <returns></returns>
        public string SerialNumberForJ1(string qr)
        {
            // Isolo il se le cifre del seriale (8 di norma, con adder fino a 9) --> identico a quello sopra
            var format = ValidFormat(qr);
            // With a "**" format SerialLength may be zero, which gives an empty string that fails
            // the parse and falls to the string branch.
            var serial = qr.Substring(format.SerialPosition, format.SerialLength);
            uint serialU;
            // Unlike SerialNumberForChemist, a non-numeric serial does not throw here; it is
            // returned as text.
            if (uint.TryParse(serial, out serialU))
            {

                if (format.Adder > 0)
                {
                    serialU += format.Adder * 1000000;
                    Log.I("Using manuf s/n:" + serialU + " out of " + serial + ", adder: " + format.Adder);
                    // Se ho fatto una estensione con adder allora lo do in 9 cifre altrimenti arrivo a decimilioni
                }
                // Re-formatting drops leading zeros, so "00001234" comes back as "1234".
                serial = serialU.ToString();
            }
            else
            {
                // Without AcceptAnyInput the raw serial substring is returned untrimmed.
                if (format.AcceptAnyInput)
                {
                    // Accetta qualsiasi input vado a trimmare
                    serial = qr.Trim();
                }
                Log.I(null, "Manuf sn string mode for J1 for " + serial);
            }
            return serial;
        }

        /// <summary>
        /// Restituisce il barch (ultra next)
        /// </summary>
        /// <param name="qr">QR code</param>
        /// <param name="batch">Batch</param>
        /// <returns>true se il batch c'è nel barcode</returns>
        public bool Batch(string qr, out ushort batch)
        {
            // Batch stays 0 whenever false is returned, including when parsing fails.
            batch = 0;

            // Se c'è il battch
            var format = ValidFormat(qr);
            // BatchLength is set only by a "DC" slot, so formats without one always return false.
            if (format.BatchLength > 0)
            {
                // Isolo il se le cifre del batch
                try
                {
                    // A checksum-less code can be shorter than the batch end, and a value above
                    // 65535 fails ushort.Parse; both are caught and logged.
                    var batchString = qr.Substring(format.BatchPosition, format.BatchLength);
                    batch = ushort.Parse(batchString);
                    return true;
                }
                catch (Exception ex)
                {
                    Log.E(ex, "Can't extract batch from '{qr}'", qr);
                }

            }
            return false;
        }
        
        /// <summary>
        /// Restituisce il valore dell'interferente 1
        /// </summary>
        /// <param name="qr">QR code</param>
        /// <param name="gasInterf1">Valore dell'interferente 1</param>
        /// <returns>true se l'interferente 1 c'è nel barcode</returns>
        public bool Interferent1(string qr, out float gasInterf1)
        {
            // Everything from GasInterf1Position to the end of the code is parsed with a dot
            // decimal separator; any trailing non-numeric text throws.
            if ( ValidFormat(qr).GasInterf1 && ValidFormat(qr).GasInterf1Position < qr.Length)
            {
                gasInterf1 = float.Parse(qr.Substring(ValidFormat(qr).GasInterf1Position), System.Globalization.CultureInfo.InvariantCulture);
                return true;
            }
            gasInterf1 = 0;
            return false;
        }
    }

    /// <summary>
    /// Il QR prevede il codice SW e una serie di slot.
    /// Gli slot supportati sono: <br />
    /// SN+2cifre sono le cifre del serial number <br />
    /// DC+1cifra il numero di cifre del datalogger count <br />
    /// CK+2cifre il numero di cifre del checksum <br />
    /// ND+2cifre il numero di dati dopo la fine (come il micotossine) <br />
    /// AD+3cifre l'aggiunta (se io ho 8 cifre mi leggo 4 cifre e poi le metto 9) <br />
    /// ** qualsiasi altro QR accettato e mandato raw
    /// </summary>
    class BarcodeFormat
    {
        internal string FormatString { get; private set; }

        /// <summary>
        /// Inizializza formato
        /// </summary>
        /// <param name="format">Formato codice a barre es. SN2CK4</param>
        public BarcodeFormat(string format)
        {
            // Whitespace is trimmed here, so the stored FormatString, shown in error messages, has
            // no surrounding spaces.
            FormatString = format.Trim();
            DecodeFormat();
        }

        /// <summary>
        /// Sum of all slot lengths; stays 0 when no slot adds length, and then IsValid rejects
        /// every code except under "**".
        /// </summary>
        int _TotalLength;
        internal int SerialLength;
        /// <summary>
        /// Decodifica il codice sw
        /// </summary>
        void DecodeFormat()
        {
            // Any parse error in a slot is swallowed, leaving that slot at its defaults, so a
            // malformed format never throws from the constructor.
            try
            {
                int position = 0;
                for (int i = 0; i < FormatString.Length; i++)
                {
                    // At the last character Substring(i, 2) throws, caught by the outer catch,
                    // which stops decoding but keeps the length already computed.
                    string c = FormatString.Substring(i, 2);
                    // accetta tutto
                    if (c == "**")
                    {
                        AcceptAnyInput = true;
                        break;
                    }
                    else if (c == "SN")
                    {
                        // lunghezza del serial numero
                        i += 2;
                        try
                        {
                            // Example: "SN08" gives SerialLength 8 at the current position, and
                            // the next slot starts 8 characters later.
                            SerialLength = int.Parse(FormatString.Substring(i, 2));
                            SerialPosition = position;
                            position += SerialLength;
                        }
                        catch (Exception) { }
                        // Together with the loop increment this skips the two length digits.
                        i++;
                    }
                    else if (c == "DC")
                    {
                        // Lunghezza del datalogger count campo (dopo \n) --> singolo digit
                        i += 2;
                        try
                        {
                            // DC takes one digit only; the loop increment alone then skips it.
                            BatchLength = int.Parse(FormatString.Substring(i, 1));
                            BatchPosition = position;
                            position += BatchLength;
                        }
                        catch (Exception) { }
                    }
                    else if (c == "CK")
                    {
                        // Lunghezza del checksum per i check digits finali
                        i += 2;
                        try
                        {
                            _CheksumLength = int.Parse(FormatString.Substring(i, 2));
                            // The checksum counts toward the total length, so IsValid can accept
                            // codes either with or without it.
                            position += _CheksumLength;
                        }
                        catch (Exception) { }
                        i++;
                    }
                    else if (c == "ND")
                    {
                        // numero di dati dopo la fine
                        i += 2;
                        try
                        {
                            // Trailing data after the fields only widens the accepted length; it
                            // has no position of its own.
                            position += int.Parse(FormatString.Substring(i, 2));
                        }
                        catch (Exception) { }
                        i++;
                    }
                    else if (c == "AD")
                    {
                        // Aggiunta un ADDer all'inizio (buggato) per gas con 8 cifre (prendo 4 spazzatura 4 logger id e aggiungo l'adder che è // 11 in monossido )
                        i += 2;
                        try
                        {
                            // Three digits, e.g. "AD011" gives an adder of 11, applied as millions
                            // to the serial.
                            Adder = uint.Parse(FormatString.Substring(i, 3));
                        }
                        catch (Exception) { }
                        // Together with the loop increment this skips the three adder digits.
                        i += 2;
                    }
                    else if (c == "IF")
                    {
                        // Interferente 1
                        try
                        {
                            GasInterf1 = true;
                            // The interferent value runs from the end of the preceding slots to
                            // the end of the code.
                            GasInterf1Position = position;
                        }
                        catch (Exception) { }
                        // Ends decoding: any slot written after "IF" is ignored.
                        i = FormatString.Length;
                    }

                }
                if (position > 0)
                {
                    _TotalLength = position;
                }
            }
            catch { }

        }

        internal int SerialPosition; // SN

        internal uint Adder = 0; // no

        internal int BatchLength; // DC

        internal int BatchPosition; // DC

        internal bool GasInterf1 { get; private set; }

        internal int GasInterf1Position { get; private set; }

        int _CheksumLength; // CK

        internal bool AcceptAnyInput;

        /// <summary>
        /// Controlla se nel QR Code presente ci sono i crismi per decodificare nel formato giusto
        /// </summary>
        /// <param name="qr"></param>
        /// <returns>=true se è valido</returns>
        internal bool IsValid(string qr)
        {
            // This check comes first, so "**" accepts even a null or empty code.
            if (AcceptAnyInput)
                return true;
            if (string.IsNullOrWhiteSpace(qr))
                return false;
            if (_TotalLength == 0)
                return false;
            if (qr.Length == _TotalLength)
                return true;
            // Example: SN08 CK02 gives a total of 10, so codes of 10 or 8 characters are accepted.
            if (qr.Length == _TotalLength - _CheksumLength)
                return true;
            // Se ho un interferente 1 posso avere codici molto piu lunghi
            if (GasInterf1 && qr.Length > _TotalLength)
                return true;
            return false;
        }
    }
}
