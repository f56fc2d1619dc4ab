/*
 * Static helpers for a device-support program, grouped by job. One group finds, downloads and
 * unpacks newer PC software: GetLatestSoftwareVersion uses GetJsonUpdater to read an update list
 * shaped like the Updater that SetLatestSoftwareVersions writes. Another group turns bytes, words
 * and short values into log text. The marshaling helpers convert structs to raw bytes or 16-bit
 * words and back, and are meant to be used in matching pairs such as ToRawByte with FromRawByte,
 * or ToRawUshortReversed with FromRawUshortReversed. The rest covers JSON and BSON serialization,
 * epoch time and temperature conversions, timed locking, and name cleaning; the class holds no
 * fields, so calls share no state.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace MITEVEX.Utility.Core
{
    public class Utility
    {

        /// <summary>
        /// Returns the folder of the executing assembly's file, or an empty string if reading the
        /// location or splitting the path throws.
        /// </summary>
        public static string GetCurrentDirectory()
        {
            try
            {
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            } catch
            {
                return "";
            }
        }

        /// <summary>
        /// Resolves the current user's roaming application-data folder through
        /// Environment.GetFolderPath.
        /// </summary>
        public static string GetAppDataDirectory()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        }

        /// <summary>
        /// crea una stringa lista di colonne separate da virgola
        /// </summary>
        public static string Join(string tableName, string[] columns)
        {
            // Each column gets a "table." prefix when tableName is non-empty, so "T" with
            // {"a","b"} gives "T.a,T.b", and an empty column array gives an empty string.
            List<string> cols = new List<string>();
            foreach (string c in columns)
            {
                if (!string.IsNullOrEmpty(tableName))
                {
                    cols.Add(tableName + "." + c);
                }
                else
                {
                    cols.Add(c);
                }
            }
            return string.Join(",", cols.ToArray());
        }

        /// <summary>
        /// Builds a fixed Updater with firmware (FW) and PC software (SW) release lists and writes
        /// it as compact JSON to path, overwriting any file there. JsonProperty names stay in force
        /// because ignoresIgnore is false, so the file keeps the member names that GetJsonUpdater
        /// expects when it deserializes an Updater.
        /// </summary>
        public static void SetLatestSoftwareVersions(string path)
        {
            var upd = new Updater()
            {
                FW = new List<Release>()
                {
                    new Release{ProductCode="K8", CurrentVersion="1.33"},
                    new Release{ProductCode="K9", CurrentVersion="1.36"},
                    new Release{ProductCode="K0", CurrentVersion="1.37"},
                    new Release{ProductCode="K6", CurrentVersion="2.21"},
                    new Release{ProductCode="K2", CurrentVersion="1.17"},
                    new Release{ProductCode="K1", CurrentVersion="1.20"}
                },
                SW = new List<Release>()
                {
                    new Release{ProductCode = "AASW170001SE", CurrentVersion = "2.4", CurrentProtocol = "034547",
                    URL = "http://www.vendor.example/sites/default/files/sites/default/files/software/034547_AASW170000SE%20-%20PC%20Software.zip"},
                    new Release{ProductCode = "AASW20", CurrentVersion = "1.1", CurrentProtocol = "034723",
                    URL = "http://www.vendor.example/sites/default/files/sites/default/files/software/034723_AASW200000SE%20-%20PC%20Software.zip"}
                }
            };

            File.WriteAllText(path, SerializeObject(upd, false, false));
        }

        /// <summary>
        /// Returns a local folder holding the unpacked installer for productCode, or null when the
        /// protocol cannot be parsed, no release is listed, or the installed protocol is already
        /// the latest. The protocols are compared as integers, so "034547" and "34547" are equal. A
        /// cancellation during download throws out of this method instead of returning null.
        /// </summary>
        public static string GetLatestSoftwareVersion(string productCode, string currentProtocol, System.Threading.CancellationTokenSource cancel)
        {
            int curProto;
            if (!int.TryParse(currentProtocol, out curProto))
            {
                Logger.E("GetLatestSoft[" + productCode + "|" + currentProtocol + "]: Can't parse protocol");
                return null;
            }

            string updateFile = "https://www.vendor.example/sites/default/files/sites/default/files/software/update.json";

            string updateFileOne = "https://www.vendor.example/software/update.json";

            // The second update location is queried only when the first one yields null, which
            // covers both a failed download and a list with no entry for this product.
            var jsonUpdater = GetJsonUpdater(productCode, updateFile);
            if (jsonUpdater == null)
            {
                jsonUpdater = GetJsonUpdater(productCode, updateFileOne);
            }

            if (jsonUpdater == null)
            {
                Logger.D("GetLatestSoft[" + productCode + "|" + currentProtocol + "]: no latest found");
                return null;
            }
            else if (curProto >= jsonUpdater.CurrentProtocolParsed)
            {
                Logger.D("GetLatestSoft[" + productCode + "|" + currentProtocol + "]: is up to date=" + curProto + ">=" + jsonUpdater.CurrentProtocolParsed);
                return null;
            }

            bool found = false;
            string installerDir = null;
            // Downloads live under the system temp folder in a subfolder named after the product
            // code, and that subfolder doubles as a cache between calls.
            string tempDir = Path.Combine(Path.GetTempPath(), productCode);
            if (!Directory.Exists(tempDir))
            {
                Directory.CreateDirectory(tempDir);
            }

            // Cached folders are expected to be named "<protocol>_...", for example "123_X". The
            // digits before the first underscore are compared with the latest protocol. A match is
            // reused, a mismatch is deleted (delete errors are ignored), and names with no numeric
            // prefix are left alone.
            foreach (var dir in Directory.GetDirectories(tempDir, "*" + productCode + "*", SearchOption.TopDirectoryOnly))
            {
                var name = Path.GetFileName(dir);
                int posProto = name.IndexOf('_');
                int latestDir;
                if (posProto > 0 && int.TryParse(name.Remove(posProto), out latestDir))
                {
                    if (latestDir == jsonUpdater.CurrentProtocolParsed)
                    {
                        installerDir = dir;
                        found = true;
                        break;
                    }
                    else
                    {
                        // NOT LATEST: DELETE
                        try
                        {
                            Directory.Delete(dir, true);
                        }
                        catch { }
                    }
                }
            }

            if (found)
            {
                Logger.D("GetLatestSoft[" + productCode + "|" + currentProtocol + "]: already downloaded=" + installerDir);
                return installerDir;
            }
            else
            {
                Logger.D("GetLatestSoft[" + productCode + "|" + currentProtocol + "]: starting download for " + jsonUpdater.URL);
            }

            // DOWNLOAD
            string zipFile = null;
            using (WebClient client = new WebClient())
            {
                // The UriBuilder forces the https scheme and sets Port to -1, so the scheme's
                // default port is used whatever the listed URL says.
                using (Stream streamRemote = client.OpenRead(new UriBuilder(jsonUpdater.URL) { Scheme = Uri.UriSchemeHttps, Port = -1 }.Uri))
                {
                    using (StreamReader reader = new StreamReader(streamRemote))
                    {
                        using (FileStream writer = new FileStream(Path.GetTempFileName(), FileMode.Create))
                        {
                            int bytesCopied = 0;
                            byte[] buffer = new byte[1024];
                            // The data is copied in 1 KB chunks, and the cancel token is checked
                            // before each chunk is written, so cancellation takes effect within
                            // one chunk.
                            while ((bytesCopied = streamRemote.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                if (cancel?.IsCancellationRequested == true)
                                {
                                    // The ThreadInterruptedException is not caught here and
                                    // reaches the caller.
                                    throw new ThreadInterruptedException("Stop requested by user");
                                }
                                writer.Write(buffer, 0, bytesCopied);
                                buffer = new byte[1024];
                            }
                            zipFile = writer.Name;
                        }

                    }
                }
            }
            if (string.IsNullOrWhiteSpace(zipFile))
            {
                Logger.E("GetLatestSoft[" + productCode + "|" + currentProtocol + "]: can't download ZIP");
                return null;
            }

            // UNZIP
            Logger.D("GetLatestSoft[" + productCode + "|" + currentProtocol + "]: unzipping " + zipFile);
            // The archive is opened first only to read its entry list. The folder path that is
            // returned is built from the directory part of the first entry, so an entry
            // "123_X/setup.exe" yields tempDir/123_X, which matches the naming that the cache scan
            // above looks for next time.
            using (var zipped = ZipFile.OpenRead(zipFile))
            {
                if (zipped.Entries?.Count > 0)
                {
                    ZipFile.ExtractToDirectory(zipFile, tempDir);
                    // If the first entry sits at the archive root, GetDirectoryName gives an empty
                    // string and installerDir becomes tempDir itself.
                    installerDir = Path.Combine(tempDir, Path.GetDirectoryName(zipped.Entries[0].FullName));
                }
                else
                {
                    installerDir = null;
                }
            }
            // The temporary zip file is removed once extraction is done, and only the extracted
            // folder is kept.
            File.Delete(zipFile);
            Logger.D("GetLatestSoft[" + productCode + "|" + currentProtocol + "]: deleted extracted zip to " + installerDir);

            return installerDir;
        }

        /// <summary>
        /// Compares element by element. Two nulls are equal. A null paired with a non-null gives a
        /// length mismatch through the null-conditional lengths, and so returns false.
        /// </summary>
        public static bool ArrayCompare(byte[] rawData, byte[] checl)
        {
            if (rawData == null && checl == null)
            {
                return true;
            }

            if (rawData?.Length != checl?.Length)
            {
                return false;
            }

            for (int i = 0; i < rawData.Length; i++)
            {
                if (rawData[i] != checl[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Used to confirm that a struct marshaled to bytes matches the expected bytes. On a
        /// mismatch it prints both hex dumps to the console and throws, naming the caller in the
        /// message.
        /// </summary>
        public static void CheckStructPack(object caller, byte[] rawData, byte[] checl)
        {
            if (!ArrayCompare(rawData, checl))
            {
                Console.WriteLine("RAWDATA=" + Stringify(rawData));
                Console.WriteLine("TORAWBY=" + Stringify(checl));
                throw new Exception("MISALIGNED STRUCT. CHECK PACK=1 for " + caller);
            }
        }

        /// <summary>
        /// Downloads the update JSON as text, deserializes it to an Updater, and returns the first
        /// SW release whose ProductCode matches exactly, with case counting. Any failure, including
        /// an empty body that leaves updater null, is logged and ends in null.
        /// </summary>
        private static Release GetJsonUpdater(string productCode, string URL)
        {
            try
            {
                Logger.D("GetLatestSoft[" + productCode + "]: Checking " + URL);

                using (WebClient client = new WebClient())
                {
                    using (Stream streamRemote = client.OpenRead(URL))
                    {
                        using (StreamReader reader = new StreamReader(streamRemote))
                        {
                            var jsonString = reader.ReadToEnd();
                            var updater = DeserializeObject<Updater>(jsonString);
                            foreach (Release release in updater.SW)
                            {
                                if (release.ProductCode == productCode)
                                {
                                    return release;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.E("GetLatestSoft[" + productCode + "]: Generic " + e.Message);
            }

            return null;
        }

        /// <summary>
        /// Counts occurrences of Environment.NewLine, not bare '\n', so on Windows a text with only
        /// LF line breaks counts 0. Null or empty text gives 0.
        /// </summary>
        public static int RowsNumberEOF(string text)
        {
            try
            {
                if (string.IsNullOrEmpty(text))
                {
                    return 0;
                }
                int count = 0;
                int index = 0;
                while ((index = text.IndexOf(Environment.NewLine, index)) >= 0)
                {
                    count++;
                    index += Environment.NewLine.Length;
                }
                return count;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// The row count is the separator count plus one, so an empty string counts as one row.
        /// </summary>
        public static int TextRowsNumber(string text)
        {
            return RowsNumberEOF(text) + 1;
        }

        /// <summary>
        /// Works recursively until the text has exactly the requested number of rows. Short text
        /// gains trailing newlines. Long text has its last newline replaced by a space. Example
        /// with rows=2: "a⏎b⏎c" becomes "a⏎b c".
        /// </summary>
        public static string RowPad(string val, int rows)
        {
            if (TextRowsNumber(val) < rows)
            {
                return RowPad(val + Environment.NewLine, rows);
            }
            else if (TextRowsNumber(val) > rows)
            {
                var newlineLastPos = val.LastIndexOf(Environment.NewLine);
                return RowPad(val.Remove(newlineLastPos) + " " + val.Substring(newlineLastPos + Environment.NewLine.Length), rows);
            }

            return val;
        }

        /// <summary>
        /// Produces a hex dump such as "[3]0A.0B.0C". The "[n]" header can be turned off with
        /// noHeader. cut keeps the first cut bytes and then, after "...", up to four trailing bytes
        /// not already shown. last keeps only the final bytes after " ...". A null array gives an
        /// empty string.
        /// </summary>
        public static string Stringify(byte[] comm, int? cut = null, bool noHeader = false, int? last = null)
        {
            string txt = "";
            if (comm != null)
            {
                if (!noHeader)
                {
                    txt += "[" + comm.Length + "]";
                }
                if (cut != null)
                {
                    int length = cut ?? 0;
                    for (int j = 0; j < comm.Length && j < length; j++)
                    {
                        txt += comm[j].ToString("X2") + ".";
                    }
                    if (comm.Length > length)
                    {
                        txt += "...";
                        string last4 = "";
                        // f is the number of bytes not printed by the cut loop, so the tail never
                        // repeats a byte. With 6 bytes and cut=2, f=4 and the result is
                        // "[6]01.02....03.04.05.06".
                        for (int f = comm.Length - length, i = 1; i <= 4 && i <= f; i++)
                        {
                            last4 = "." + comm[comm.Length - i].ToString("X2") + last4;
                        }
                        txt += last4;
                    }
                }
                else
                {
                    if (last != null)
                    {
                        int length = last ?? 0;
                        if (length < comm.Length)
                        {
                            txt += " ...";

                            for (int j = comm.Length - length; j < comm.Length; j++)
                            {
                                txt += comm[j].ToString("X2") + ".";
                            }
                            // Trim('.') removes the trailing separator. Leading header characters
                            // are not dots, so they stay.
                            txt = txt.Trim('.');
                        }
                        else
                        {
                            for (int j = 0; j < comm.Length; j++)
                            {
                                txt += comm[j].ToString("X2") + ".";
                            }
                            txt = txt.Trim('.');
                        }
                    }
                    else
                    {
                        for (int j = 0; j < comm.Length; j++)
                        {
                            txt += comm[j].ToString("X2") + ".";
                        }
                        txt = txt.Trim('.');
                    }
                }
            }
            return txt;
        }

        /// <summary>
        /// Joins every byte as two hex digits with sep between them and no trailing separator, so
        /// {0x01,0xAB} with "-" gives "01-AB". An empty array gives an empty string, and a null
        /// array throws at the Length check.
        /// </summary>
        public static string Stringify(byte[] comm, string sep)
        {
            string txt = "";
            if (comm.Length > 0)
            {
                for (int j = 0; j < comm.Length - 1; j++)
                {
                    txt += comm[j].ToString("X2") + sep;
                }
                txt += comm[comm.Length - 1].ToString("X2");
            }
            return txt;
        }

        /// <summary>
        /// Each word becomes four hex digits split into two byte pairs, so 0x1234 gives "12 34.".
        /// The trailing dot is trimmed only when the header is shown.
        /// </summary>
        public static string Stringify(ushort[] comm, int? cut = null, bool noHeader = false)
        {
            string txt = "";
            if (comm != null)
            {
                if (!noHeader)
                {
                    txt += "[" + comm.Length + "]";
                }
                int j;
                for (j = 0; j < comm.Length && j < (cut ?? comm.Length); j++)
                {
                    var charz = comm[j].ToString("X4");
                    txt += charz[0] + "" + charz[1] + " " + charz[2] + "" + charz[3] + ".";
                }
                if (!noHeader)
                {
                    txt = txt.Trim('.');
                }
                // The "..." suffix is added whenever the loop index ends equal to cut, which
                // includes a cut equal to the array length. A null cut never matches.
                if (j == cut)
                {
                    txt += "...";
                }
            }
            return txt;
        }
        /// <summary>
        /// Dumps count bytes starting at offset. The header shows count, not the array length, and
        /// the trailing dot is kept. A range past the array end throws IndexOutOfRangeException.
        /// </summary>
        public static string Stringify(byte[] comm, int offset, int count)
        {
            string txt = "";
            if (comm == null)
            {
                return txt;
            }

            txt += "[" + count + "]";
            for (int j = offset; j < offset + count; j++)
            {
                txt += comm[j].ToString("X2") + ".";
            }
            return txt;
        }

        /// <summary>
        /// Wraps the text in double quotes after a "[n]" length header. Printable ASCII is shown as
        /// characters and every other byte as "[0xNN]". Because def is an empty string, an empty
        /// array gives "\"[0]\"".
        /// </summary>
        public static string Charify(byte[] comm)
        {
            string txt = "\"";
            if (comm != null)
            {
                txt += "[" + comm.Length + "]";
                txt += BytesToChars(comm, true, "");
            }
            txt += "\"";
            return txt;
        }

        /// <summary>
        /// Keeps bytes 32 through 126 as characters. Other bytes are dropped, unless alsoNotChar is
        /// set, in which case they are shown as "[0xNN]". When nothing is kept, def is returned. A
        /// null array throws.
        /// </summary>
        public static string BytesToChars(byte[] comm, bool alsoNotChar = false, string def = "---")
        {
            string txt = "";
            for (int j = 0; j < comm.Length; j++)
            {
                if (comm[j] >= 32 && comm[j] <= 126)
                {
                    txt += (char)comm[j];
                }
                else if (alsoNotChar)
                {
                    txt += "[0x" + comm[j].ToString("X2") + "]";
                }
            }
            if (txt.Length == 0)
            {
                txt += def;
            }
            return txt;
        }

        /// <summary>
        /// short.MinValue and short.MaxValue are treated as no-value markers and shown as "%%".
        /// Integer division truncates toward zero, so -5/10 is 0 and loses its sign; the explicit
        /// "-" prefix restores it, giving "-0". By contrast -15 gives "-1" with no extra sign.
        /// </summary>
        public static string ValueIntegerify(short val, int dec = 10)
        {
            if (val == short.MinValue || val == short.MaxValue)
            {
                return "%%";
            }
            else
            {
                return (val < 0 && val / dec == 0 ? "-" : "") + (val / dec).ToString();
            }
        }
        /// <summary>
        /// Companion to ValueIntegerify that returns sep plus the absolute remainder, so -15 with
        /// "." gives ".5". Joined to "-1", this reads "-1.5". The marker values give sep followed
        /// by "%".
        /// </summary>
        public static string ValueDecimalfy(short val, string sep, int dec = 10)
        {
            if (val == short.MinValue || val == short.MaxValue)
            {
                return sep + "%";
            }
            else
            {
                if (val < 0)
                {
                    return sep + (val % dec * -1).ToString();
                }
                else
                {
                    return sep + (val % dec).ToString();
                }
            }
        }

        /// <summary>
        /// Reinterprets the 16 bits of the ushort as a signed short through a byte round trip, so
        /// 65535 becomes -1 and 40000 becomes -25536.
        /// </summary>
        public static short ValueToShort(ushort value)
        {
            byte[] byteStaTs = BitConverter.GetBytes(value);
            return BitConverter.ToInt16(byteStaTs, 0);
        }

        /// <summary>
        /// Text that does not parse as a ushort (0 to 65535) gives 0, which cannot be told apart
        /// from a real zero.
        /// </summary>
        public static short ValueToShort(string value)
        {
            ushort badVal;
            if (ushort.TryParse(value, out badVal))
            {
                return ValueToShort(badVal);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Turns any object into single-line text for logs. Null or empty gives "". When lengthNull
        /// is set, longer text is cut to that many characters and "..." is added, and then every CR
        /// and LF becomes a space.
        /// </summary>
        public static string Linefy(object logItem, int? lengthNull = null)
        {
            string text = logItem?.ToString();

            if (string.IsNullOrEmpty(text))
            {
                return "";
            }

            if (lengthNull != null)
            {
                if (text.Length > (int)lengthNull)
                {
                    text = text.Remove((int)lengthNull) + "...";
                }
            }

            return text.Replace('\r', ' ').Replace('\n', ' ');
        }

        /// <summary>
        /// A failure plays one low 196 Hz tone for half a second. A success plays a short rising
        /// three-note sequence when melody is 0, and a two-note sequence for any other value.
        /// </summary>
        public static void Beep(bool success, int melody = 0)
        {
            if (!success)
            {
                Console.Beep(196, 500);
                return;
            }

            if (melody == 0)
            {
                Console.Beep(523, 100); // C5
                Console.Beep(784, 100); // G5
                Console.Beep(1046, 100);// C6
            }
            else
            {
                Console.Beep(784, 150); // G5
                Console.Beep(1046, 600);// C6
            }
        }

        /// <summary>
        /// A null dictionary is serialized as an empty object "{}" rather than the JSON literal
        /// null.
        /// </summary>
        public static string Serialize(Dictionary<string, string> timers)
        {
            if (timers == null)
            {
                timers = new Dictionary<string, string>();
            }
            return JsonConvert.SerializeObject(timers);
        }

        /// <summary>
        /// Null or empty input gives a new empty dictionary instead of null, so callers can add to
        /// the result at once.
        /// </summary>
        public static Dictionary<string, string> Deserialize(string timersString)
        {
            if (string.IsNullOrEmpty(timersString))
            {
                return new Dictionary<string, string>();
            }

            return JsonConvert.DeserializeObject<Dictionary<string, string>>(timersString);
        }

        /// <summary>
        /// Use switch IgnoreJsonAttributes to get blend in
        /// public string SERIAL_NUMBER { get; set; } <- blend in
        /// [JsonProperty("SERIAL_NUMBER")] //<-- original
        /// public string SERIAL_NUMBER { get; set; } ///<-- original
        /// </summary>
        public static string SerializeObject(object one, bool indent = false, bool ignoresIgnore = false)
        {
            // A null object gives a null string, not the text "null". With ignoresIgnore set,
            // IgnoreJsonAttributesResolver makes JsonIgnore, JsonProperty names and per-property
            // converters have no effect, so the output uses plain CLR member names.
            if (one == null)
            {
                return null;
            }

            var setter = new JsonSerializerSettings();
            setter.Formatting = indent ? Formatting.Indented : Formatting.None;
            if (ignoresIgnore)
            {
                setter.ContractResolver = new IgnoreJsonAttributesResolver();
            }
            return JsonConvert.SerializeObject(one, setter);
        }

        /// <summary>
        /// Disposing the BsonDataWriter also closes the MemoryStream. ToArray still works on a
        /// closed MemoryStream, which is why the bytes are read after the using block.
        /// </summary>
        public static byte[] BsonSerialize(object one)
        {
            MemoryStream ms = new MemoryStream();
            using (BsonDataWriter writer = new BsonDataWriter(ms))
            {
                JsonSerializer serializer = new JsonSerializer();
                serializer.Serialize(writer, one);
            }
            return ms.ToArray();
        }
        /// <summary>
        /// Reads a BSON document from the byte array with a default JsonSerializer into T. It is
        /// the read-side counterpart of BsonSerialize.
        /// </summary>
        public static T BsonDeserialize<T>(byte[] one)
        {
            using (BsonDataReader reader = new BsonDataReader(new MemoryStream(one)))
            {
                JsonSerializer serializer = new JsonSerializer();
                return serializer.Deserialize<T>(reader);
            }
        }

        /// <summary>
        /// Null, empty or whitespace-only text gives default(T), which is null for reference types
        /// and zero values for structs, instead of a parse error.
        /// </summary>
        public static T DeserializeObject<T>(string one)
        {
            if (string.IsNullOrWhiteSpace(one))
            {
                return default;
            }
            return JsonConvert.DeserializeObject<T>(one);
        }

        /// <summary>
        /// Parses UTF-8 JSON bytes through a stream rather than through a string. Null or empty
        /// input gives null, and the final "as T" also gives null if the deserialized object is not
        /// a T.
        /// </summary>
        public static T DeserializeObject<T>(byte[] rawData) where T : class
        {
            if (rawData == null || rawData.Length == 0)
            {
                return null;
            }
            using (MemoryStream ms = new MemoryStream(rawData))
            {
                using (StreamReader reader = new StreamReader(ms, Encoding.UTF8))
                {
                    var serializer = JsonSerializer.Create();
                    return serializer.Deserialize(reader, typeof(T)) as T;
                }
            }
        }

        /// <summary>
        /// Counts sntpSeconds from the Unix epoch in UTC and then adds offsetSeconds, which may be
        /// negative, for example to shift into a local zone.
        /// </summary>
        public static DateTime DateTimeFromSNTP(uint sntpSeconds, int offsetSeconds = 0)
        {
            DateTime result = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            result = result.AddSeconds(sntpSeconds);
            return result.AddSeconds(offsetSeconds);
        }

        /// <summary>
        /// Treats the value as milliseconds since the Unix epoch and returns a UTC DateTime.
        /// </summary>
        public static DateTime DateTimeFromJ1(long j1DateTimeMs)
        {
            DateTime result = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return result.AddMilliseconds(j1DateTimeMs);
        }

        /// <summary>
        /// With no argument it uses the current UTC time. DateTime subtraction ignores Kind, so a
        /// local-time argument is measured as if it were UTC. Fractional seconds are truncated by
        /// the cast to uint.
        /// </summary>
        public static uint DateTimeToSNTP(DateTime? dt = null)
        {
            DateTime actualTime = DateTime.UtcNow;
            if (dt != null)
            {
                actualTime = (DateTime)dt;
            }
            DateTime epochDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return (uint)(actualTime - epochDateTime).TotalSeconds;
        }

        /// <summary>
        /// Inverse of DateTimeFromJ1. It returns whole milliseconds since the Unix epoch, and as
        /// above the Kind of dt is not taken into account.
        /// </summary>
        public static long DateTimeToJ1(DateTime dt)
        {
            DateTime j1zero = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return (long)(dt - j1zero).TotalMilliseconds;
        }

        /// <summary>
        /// For example, 212 °F gives (212 - 32) / 1.8 = 100 °C.
        /// </summary>
        public static double TempFahrenheitToCelsius(double temperature)
        {
            return (double)(temperature - 32) / 1.8;
        }

        /// <summary>
        /// For example, 273.15 K gives 0 °C.
        /// </summary>
        public static double TempKelvinToCelsius(double temperature)
        {
            return (double)temperature - 273.15;
        }

        /// <summary>
        /// For example, 100 °C gives 100 * 1.8 + 32 = 212 °F.
        /// </summary>
        public static double TempCelsiusToFahrenheit(double temperature)
        {
            return ((double)temperature * 1.8) + 32;
        }

        /// <summary>
        /// For example, 0 °C gives 273.15 K.
        /// </summary>
        public static double TempCelsiusToKelvin(double temperature)
        {
            return (double)temperature + 273.15;
        }

        /// <summary>
        /// Lays out each ulong as its 8 BitConverter bytes, one after another (two inputs give 16
        /// bytes). It then inverts every bit, decodes the result as UTF-8 and strips trailing '^'
        /// padding.
        /// </summary>
        public static string Log(params ulong[] input)
        {
            byte[] inputData = new byte[input.Length * 8];
            for (int i = 0; i < input.Length; i++)
            {
                byte[] ul = BitConverter.GetBytes(input[i]);
                inputData[i * 8 + 0] = ul[0];
                inputData[i * 8 + 1] = ul[1];
                inputData[i * 8 + 2] = ul[2];
                inputData[i * 8 + 3] = ul[3];
                inputData[i * 8 + 4] = ul[4];
                inputData[i * 8 + 5] = ul[5];
                inputData[i * 8 + 6] = ul[6];
                inputData[i * 8 + 7] = ul[7];
            }
            for (int i = 0; i < inputData.Length; i++)
            {
                inputData[i] = (byte)~inputData[i];
            }
            var msg = Encoding.UTF8.GetString(inputData);
            return msg.TrimEnd('^');
        }


        /// <summary>
        /// Runs lib/LatestProtocol.exe from the application base folder with productCode and doc as
        /// arguments, and reads the trimmed standard output. It returns that output only when the
        /// exit code is 0, the output is non-empty and it differs from currentProtocol; otherwise
        /// it returns null. Any exception is logged and its full text is returned, so callers get
        /// either null, a protocol string or an error dump.
        /// </summary>
        public static string LatestProtocolCheck(string currentProtocol, string productCode, string doc = "SOF")
        {
            try
            {
                using (var latest = new Process())
                {
                    latest.StartInfo.WorkingDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "lib");
                    latest.StartInfo.FileName = Path.Combine(latest.StartInfo.WorkingDirectory, "LatestProtocol.exe");
                    // ArgumentList passes each value as a separate argument and quotes it as
                    // needed, so a product code containing spaces is still one argument.
                    latest.StartInfo.ArgumentList.Add(productCode ?? "");
                    latest.StartInfo.ArgumentList.Add(doc ?? "");
                    latest.StartInfo.CreateNoWindow = true;
                    latest.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    latest.StartInfo.RedirectStandardError = true;
                    latest.StartInfo.RedirectStandardOutput = true;
                    latest.StartInfo.UseShellExecute = false;

                    Logger.D("Starting " + latest.StartInfo.FileName + " " + string.Join(" ", latest.StartInfo.ArgumentList));
                    if (!latest.Start())
                    {
                        throw new Exception("Can't start LatestProtocol");
                    }

                    // Standard output is read to the end before waiting, so the child is not
                    // blocked on a full output pipe. ReadToEnd returns once the child closes its
                    // output, and the 3-second wait then covers only the exit itself.
                    string txt = latest.StandardOutput.ReadToEnd();
                    Logger.D(txt);

                    if (!latest.WaitForExit(3000))
                    {
                        throw new Exception("Can't wait more for LatestProtocol");
                    }

                    if (latest.ExitCode == 0 && !string.IsNullOrEmpty(txt) && currentProtocol != txt?.Trim())
                    {
                        return txt?.Trim();
                    }
                }
            } catch (Exception e)
            {
                Logger.E(e.ToString());
                return e.ToString();
            }
            return null;
        }


        /// <summary>
        /// NOT SAFER IF USED FROM 2 THREADS https://social.msdn.microsoft.com/Forums/vstudio/en-US/b2bac70f-0049-4bc3-8ce1-cb2b082bc7d7/for-the-lockaction-pattern-follow-my-example?forum=parallelextensions
        /// </summary>
        public static bool SafeLocker(object locker, int timeoutMs, Action action)
        {
            // TryEnter waits up to timeoutMs. The method returns true when the lock was taken and
            // the action ran, even if the action was null, and false on timeout without running
            // it. Exceptions from the action still pass through the finally block, so the lock is
            // released before they reach the caller.
            bool lockTaken = false;
            try
            {
                Monitor.TryEnter(locker, timeoutMs, ref lockTaken);
                if (lockTaken)
                {
                    action?.Invoke();
                    return true;
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(locker);
                }
            }

            return false;
        }

        /// <summary>
        /// Replaces every character the current platform forbids in file names with '_', keeping
        /// the length the same. Path separators are replaced too, so pass a bare file name.
        /// </summary>
        public static string SafeFileName(string filenameonly)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                filenameonly = filenameonly.Replace(c, '_');
            }
            return filenameonly;
        }

        /// <summary>
        /// Keeps only ASCII letters, digits and '_'. Disallowed characters are first turned into
        /// '.', and then all dots, including any that were in the input, are removed. So "a-b.c d"
        /// becomes "abcd". Null or empty input gives "".
        /// </summary>
        public static string SafeASCIIName(string badString)
        {
            if (string.IsNullOrEmpty(badString))
            {
                return "";
            }

            var validChars = new List<char>();
            for (char c = '0'; c <= '9'; c++) { validChars.Add(c); }
            for (char c = 'A'; c <= 'Z'; c++) { validChars.Add(c); }
            for (char c = 'a'; c <= 'z'; c++) { validChars.Add(c); }
            validChars.Add('_');

            foreach (var cBad in badString)
            {
                if (!validChars.Contains(cBad))
                {
                    badString = badString.Replace(cBad, '.');
                }
            }
            badString = badString.Replace(".", "");
            return badString;
        }

        /// <summary>
        /// Splits text around a Markdown-style link "[text](url)". The flags are checked in the
        /// order before, linkText, linkUrl, after, and the first one that is set decides the
        /// result. With "see [doc](page) now" they give "see ", "doc", "page" and " now". With no
        /// match or no flag set, the input comes back unchanged.
        /// </summary>
        public static string Delinker(string richText, bool before = false, bool linkText = false, bool linkUrl = false, bool after = false)
        {
            try
            {
                // The .+ parts are greedy, so when a line holds two links the match runs from the
                // first '[' to the last ')'.
                Regex linkParser = new Regex(@"\[.+\]\(.+\)");
                var m = linkParser.Match(richText);
                if (m.Success)
                {
                    if (before)
                    {
                        return richText.Remove(m.Index);
                    }
                    else if (linkText)
                    {

                        // The link text runs from just after the opening '[' to just before the
                        // first ']' inside the match.
                        return m.Value.Substring(1, m.Value.IndexOf(']') - 1);
                    }
                    else if (linkUrl)
                    {
                        // The URL runs from just after the first '(' up to, but not including, the
                        // final ')' of the match.
                        return m.Value.Substring(m.Value.IndexOf('(') + 1, m.Value.Length - m.Value.IndexOf('(') - 2);
                    }
                    else if (after)
                    {
                        return richText.Substring(m.Index + m.Length);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors such as a null richText are logged here, and the method then returns the
                // input unchanged, which is null in that case.
                Logger.E("Delinker", e);
            }
            return richText;
        }

        /// <summary>
        /// Marshals a struct into its unmanaged byte layout of Marshal.SizeOf&lt;T&gt; bytes. With
        /// length 0 the whole layout is returned, and offset is checked but not applied. With a
        /// positive length only that slice is returned: for a size of 8, offset 2 and length 4
        /// gives bytes 2 to 5.
        /// </summary>
        public static byte[] ToRawByte<T>(T instance, int offset = 0, int length = 0)
        {
            int size = Marshal.SizeOf<T>();

            if (length < 0)
            {
                throw new Exception("Length must be greater than zero");
            }
            if (offset < 0 || offset >= size)
            {
                throw new Exception("Offset must be greater than zero and less than length");
            }
            if (length > 0)
            {
                if (offset + length > size)
                {
                    throw new Exception("Subarray out of bounds");
                }
            }

            byte[] arr = new byte[size];

            // METODO unmanage
            var ptr = Marshal.AllocHGlobal(size);
            // Copying the zeroed array into the fresh block means padding bytes that the struct
            // does not write come back as zero, so equal field values give equal bytes.
            Marshal.Copy(arr, 0, ptr, size);
            try
            {
                Marshal.StructureToPtr(instance, ptr, true);
                Marshal.Copy(ptr, arr, 0, size);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }

            if (length > 0)
            {
                var retArr = new byte[length];
                Array.Copy(arr, offset, retArr, 0, retArr.Length);
                return retArr;
            }
            else
            {
                return arr;
            }
        }

        /// <summary>
        /// Hashes the marshaled bytes of the struct, padding included, and returns 32 lowercase hex
        /// characters with no dashes.
        /// </summary>
        public static string MD5<T>(T instance)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Utility.ToRawByte(instance))).Replace("-", "").ToLowerInvariant();
            }
        }


        /// <summary>
        /// Composes ToRawByte with RawByteToRawUshortReversed. FromRawUshortReversed reverses the
        /// process.
        /// </summary>
        public static ushort[] ToRawUshortReversed<T>(T instance)
        {
            byte[] raw = Utility.ToRawByte(instance);
            return Utility.RawByteToRawUshortReversed(raw);
        }

        /// <summary>
        /// Reverses the caller's array in place, so the passed array stays reversed afterwards. It
        /// then pairs the bytes into words. On a little-endian machine, [01,02,03,04] gives
        /// [0x0403, 0x0201]: the word order is reversed and each word holds its original byte pair
        /// in little-endian order. With an odd length, the original first byte is dropped.
        /// </summary>
        public static ushort[] RawByteToRawUshortReversed(byte[] rawBytes)
        {
            Array.Reverse(rawBytes);
            var rawUshorts = new ushort[rawBytes.Length / 2];
            for (int i = 0; i < rawUshorts.Length; i++)
            {
                rawUshorts[i] = BitConverter.ToUInt16(new byte[] { rawBytes[i * 2 + 1], rawBytes[i * 2] }, 0);
            }
            return rawUshorts;
        }

        /// <summary>
        /// Reverses the caller's array in place and reads the first four bytes as an int, so on a
        /// little-endian machine the input is taken as big-endian: [00,00,00,01] gives 1. For a
        /// longer array, the original's last four bytes are the ones read.
        /// </summary>
        public static int RawByteToRawIntReversed(byte[] rawBytes)
        {
            Array.Reverse(rawBytes);
            return BitConverter.ToInt32(rawBytes, 0);
        }

        /// <summary>
        /// Reads the first four bytes in machine byte order, and ignores any bytes after them.
        /// </summary>
        public static int RawByteToRawInt(byte[] rawBytes)
        {
            return BitConverter.ToInt32(rawBytes, 0);
        }
        /// <summary>
        /// Produces the reversed BitConverter bytes, which on a little-endian machine is big-endian
        /// order: 1 gives [00,00,00,01].
        /// </summary>
        public static byte[] IntToRawBytesReversed(int number)
        {
            byte[] converted = BitConverter.GetBytes(number);
            Array.Reverse(converted);
            return converted;
        }

        /// <summary>
        /// With structSize greater than 0, it copies structSize bytes starting at
        /// elementNumberZeroBased * structSize, so index 2 with size 6 reads bytes 12 to 17. With
        /// structSize 0, it copies the whole array from offset 0 and the index has no effect. Null
        /// or empty input gives default(T).
        /// </summary>
        public static T FromRawByte<T>(byte[] rawData, int elementNumberZeroBased, int structSize)
        {
            T retStructure = default(T);

            if (rawData?.Length > 0)
            {
                int size = rawData.Length;
                if (structSize > 0)
                {
                    size = structSize;
                }

                // METODO UNMANAGED
                IntPtr ptr = Marshal.AllocHGlobal(size);
                try
                {
                    Marshal.Copy(rawData, elementNumberZeroBased * structSize, ptr, size);
                    retStructure = Marshal.PtrToStructure<T>(ptr);
                    return retStructure;
                }
                finally
                {
                    Marshal.FreeHGlobal(ptr);
                }
            }

            return retStructure;
        }

        /// <summary>
        /// Reads a single struct from the start of the array, using all of its bytes.
        /// </summary>
        public static T FromRawByte<T>(byte[] rawData)
        {
            return FromRawByte<T>(rawData, 0, 0);
        }

        /// <summary>
        /// Undoes RawByteToRawUshortReversed. Each word is written as its high byte then its low
        /// byte, and the whole buffer is then reversed, so [0x0403, 0x0201] becomes [01,02,03,04]
        /// before it is marshaled into T. Null or empty input gives default(T).
        /// </summary>
        public static T FromRawUshortReversed<T>(ushort[] rawDataU)
        {
            T badStructure = default(T);
            if (rawDataU?.Length > 0)
            {

                int rawLength = rawDataU.Length * 2;
                byte[] rawData = new byte[rawLength];
                for (int i = 0; i < rawLength / 2; i++)
                {
                    rawData[i * 2 + 1] = BitConverter.GetBytes(rawDataU[i])[0];
                    rawData[i * 2] = BitConverter.GetBytes(rawDataU[i])[1];
                }

                Array.Reverse(rawData);

                badStructure = FromRawByte<T>(rawData);
            }
            return badStructure;
        }

        /// <summary>
        /// Unpacks each word in machine byte order (low byte first on little-endian machines) with
        /// no reversing, and logs the bytes under logPrefix. Null or empty input gives an empty
        /// array and logs nothing.
        /// </summary>
        public static byte[] FromRawUshortStraight(ushort[] rawDataU, string logPrefix)
        {
            if (rawDataU?.Length > 0)
            {
                int rawLength = rawDataU.Length * 2;
                byte[] rawData = new byte[rawLength];
                for (int i = 0; i < rawLength / 2; i++)
                {
                    rawData[i * 2] = BitConverter.GetBytes(rawDataU[i])[0];
                    rawData[i * 2 + 1] = BitConverter.GetBytes(rawDataU[i])[1];
                }
                Logger.DS(logPrefix, rawData);
                return rawData;
            }
            return new byte[0];
        }

        /// <summary>
        /// Unpacks each word high byte first, so 0x1234 gives [0x12, 0x34] and two-character words
        /// keep their reading order. Nothing is reversed or logged, and null or empty input gives
        /// an empty array.
        /// </summary>
        public static byte[] FromRawUshortString(ushort[] rawDataU)
        {
            if (rawDataU?.Length > 0)
            {
                int rawLength = rawDataU.Length * 2;
                byte[] rawData = new byte[rawLength];
                for (int i = 0; i < rawLength / 2; i++)
                {
                    rawData[i * 2 + 1] = BitConverter.GetBytes(rawDataU[i])[0];
                    rawData[i * 2] = BitConverter.GetBytes(rawDataU[i])[1];
                }
                return rawData;
            }
            return new byte[0];
        }

        /// <summary>
        /// The resolver that SerializeObject uses when ignoresIgnore is set. It keeps the property
        /// list of the default resolver but cancels the per-property attribute settings.
        /// </summary>
        private class IgnoreJsonAttributesResolver : DefaultContractResolver
        {
            /// <summary>
            /// For each property the default resolver found, this re-includes properties marked as
            /// ignored, drops any property-level converter, and replaces the JSON name with the CLR
            /// member name.
            /// </summary>
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var props = base.CreateProperties(type, memberSerialization);
                foreach (var prop in props)
                {
                    prop.Ignored = false;
                    prop.Converter = null;
                    prop.PropertyName = prop.UnderlyingName;
                }
                return props;
            }
        }
    }
}
