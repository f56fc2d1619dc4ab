/*
 * Command-line tool that merges per-language text files of numbered strings into one
 * semicolon-separated lang.csv table. Main reads the folder, an optional inclusive index range and
 * a language filter from args. It loads each matching .txt file into a code-to-text map keyed by
 * language name. It then writes a header row of language names and one row per index, with one
 * cell per language. It returns 2 when no folder is given, 1 on any exception and 0 on success,
 * and the finally block waits for a key on every return path.
 */
using System.Text;

namespace LangExporter
{
 internal class Program
 {
  static int Main(string[] args)
  {
   try
   {
    var exportFilename = "lang.csv";
    var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
    Console.WriteLine($"LangExporter v{version?.Major}.{version?.Minor}. Exporting to {exportFilename}");

    if (args.Length == 0)
    {
     Console.WriteLine("Usage: LangExporter <path-to-txt-lang-files> [START-INDEX END-INDEX] [LANG_FILTER_1,LANG_FILTER_2,...]");
     Console.WriteLine("Example: LangExporter C:\\sw.lang\\Res\\Transl 4001 4999 ENG,ITA,GER");
     return 2;
    }

    // The old export is deleted before anything is read, so a run that throws before the final
    // write leaves no CSV behind.
    if (File.Exists(exportFilename))
     File.Delete(exportFilename);

    int langWordIdxStart = 0;
    int langWordIdxEnd = int.MaxValue;
    if (args.Length > 1)
     langWordIdxStart = int.Parse(args[1]);
    if (args.Length > 2)
     langWordIdxEnd = int.Parse(args[2]);

    var filters = new List<string>();
    if (args.Length > 3)
    {
     // Filters are trimmed and upper-cased, but language names taken from file names are compared
     // as they are, so lang_eng.txt does not match a filter of ENG.
     filters = args[3].Split(',').Select(l => l.Trim().ToUpperInvariant()).ToList();
    }

    // read lang files load all words
    var langs = new Dictionary<string, Dictionary<int, string>>();
    Directory.GetFiles(args[0], "*.txt").ToList().ForEach(file =>
    {
     // The language name is the file name without its extension and with "lang_" removed, e.g.
     // lang_ENG.txt gives ENG.
     var lang = Path.GetFileNameWithoutExtension(file).Replace("lang_", "");
     if (filters.Count == 0 || filters.Contains(lang))
     {
      langs[lang] = new Dictionary<int, string>();
      File.ReadAllLines(file).ToList().ForEach(line =>
      {
       // Lines starting with // and lines with no space are skipped. Otherwise the text before the
       // first space must parse as an int, or the whole run exits with 1, and the rest is stored,
       // e.g. "12 Hello world" gives code 12 and text "Hello world". A later duplicate code
       // overwrites an earlier one.
       if (!line.StartsWith("//") && line.IndexOf(' ') >= 0)
       {
        var wordCode = int.Parse(line.Remove(line.IndexOf(' ')));
        var wordLiteral = line.Substring(line.IndexOf(' ') + 1);
        langs[lang][wordCode] = wordLiteral;
       }
      });
     }
    });

    // count max words
    var wordsCount = langs.Max(lang => lang.Value.Max(line => line.Key));

    int wordsCountExported = 0;
    StringBuilder sb = new StringBuilder();
    sb.Append(String.Join(";", langs.Keys) + "\r\n");

    // Rows run from 1 to the highest code across all languages, so codes of 0 or below are never
    // exported. The header and every row enumerate the same dictionary, so the columns stay
    // aligned.
    for (int wordCounter = 1; wordCounter <= wordsCount; wordCounter++)
    {
     if (wordCounter >= langWordIdxStart && wordCounter <= langWordIdxEnd)
     {
      wordsCountExported++;
      // append a row for each lang
      foreach (var lang in langs)
      {
       int cellStart = sb.Length;
       // Each cell is the index padded to four digits, a space, then the text, e.g. 7 gives "0007
       // Hello". A language lacking that code gets just "0007 ".
       sb.Append($"{wordCounter.ToString().PadLeft(4, '0')} ");
       if (lang.Value.ContainsKey(wordCounter))
       {
        sb.Append(lang.Value[wordCounter]);
       }
       var cell = sb.ToString(cellStart, sb.Length - cellStart);
       // A cell containing ; or " is rewritten in place as a quoted field with its inner quotes
       // doubled, e.g. 0007 say "hi" becomes "0007 say ""hi""".
       if (cell.IndexOfAny(new[] { ';', '"' }) >= 0)
       {
        sb.Length = cellStart;
        sb.Append('"').Append(cell.Replace("\"", "\"\"")).Append('"');
       }
       sb.Append(';');
      }
      sb.Append("\r\n");
     }
    }

    // write all
    File.WriteAllText(exportFilename, sb.ToString(), Encoding.UTF8);
    Console.WriteLine($"Exported {wordsCountExported} words into {exportFilename}");
    return 0;
   }
   catch (Exception ex)
   {
    Console.WriteLine("Error " + ex.Message);
    return 1;
   }
   finally
   {
    Console.WriteLine("Press any key to exit...");
    Console.ReadKey();
   }
  }
 }
}
