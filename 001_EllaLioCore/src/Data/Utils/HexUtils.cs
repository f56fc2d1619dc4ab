using System;
using System.Collections.Generic;
using System.Text;
using EllaLio.Core.Data.Analyzer;

namespace EllaLio.Core.Data.Utils;

/// <summary>
/// Text held in the fixed byte fields of the analyzer structs ("4Class" strings): the text bytes
/// followed by padding (0xFF by default); a 0x00 or 0xFF byte ends the text.
/// </summary>
public static class HexUtils
{
	/// <summary>
	/// Separator between the three address lines of a record when they are joined into one text.
	/// </summary>
	private const string ADDRESS_LINES_SEPARATOR = " ";

	public static string GetString4Class(this byte[] data)
	{
		return GetString4Class(false, data);
	}

	/// <summary>
	/// latin1 selects ISO-8859-1 decoding; otherwise the bytes are read as UTF-8. A null field
	/// reads as an empty text.
	/// </summary>
	public static string GetString4Class(bool latin1, byte[] data)
	{
		if (data == null)
			return string.Empty;
		int length = 0;
		while (length < data.Length && data[length] != 0x00 && data[length] != 0xFF)
			length++;
		return (latin1 ? Encoding.Latin1 : Encoding.UTF8).GetString(data, 0, length);
	}

	public static void SetString4Class(this string value, byte[] field, int fill = 0xFF)
	{
		SetStringForClassUft8Ascii(false, value, field, fill);
	}

	/// <summary>
	/// Writes value into field and pads the rest with fill. At least one padding byte is always
	/// left, so the text takes at most field.Length - 1 bytes; it is cut on a character boundary.
	/// </summary>
	public static void SetStringForClassUft8Ascii(bool latin1, string value, byte[] field, int fill)
	{
		if (field == null)
			return;
		Encoding encoding = latin1 ? Encoding.Latin1 : Encoding.UTF8;
		byte[] text = FitToBytes(encoding, value ?? string.Empty, field.Length - 1, out _);
		for (int i = 0; i < field.Length; i++)
			field[i] = i < text.Length ? text[i] : (byte)fill;
	}

	/// <summary>
	/// Joins the three address lines of a record into one text, skipping empty lines.
	/// </summary>
	public static string AddressToMemory(string addr1, string addr2, string addr3)
	{
		List<string> lines = new List<string>();
		foreach (string line in new[] { addr1, addr2, addr3 })
		{
			if (!string.IsNullOrWhiteSpace(line))
				lines.Add(line.Trim());
		}
		return string.Join(ADDRESS_LINES_SEPARATOR, lines);
	}

	/// <summary>
	/// Splits an address into the three record lines, word by word, each fitting a string field of
	/// the analyzer. Always returns three lines; ok is false when the address did not fit in them
	/// (the rest is cut).
	/// </summary>
	public static string[] SplitAddress(string address, out bool ok)
	{
		int maxBytes = DataStructs.STRING_DATA_LENGTH - 1;
		string[] lines = new string[] { string.Empty, string.Empty, string.Empty };
		ok = true;
		int current = 0;
		foreach (string word in (address ?? string.Empty).Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
		{
			string candidate = lines[current].Length == 0 ? word : lines[current] + " " + word;
			if (Encoding.UTF8.GetByteCount(candidate) <= maxBytes)
			{
				lines[current] = candidate;
				continue;
			}
			if (lines[current].Length > 0)
				current++;
			if (current >= lines.Length)
			{
				ok = false;
				break;
			}
			lines[current] = Encoding.UTF8.GetString(FitToBytes(Encoding.UTF8, word, maxBytes, out bool wordFits));
			if (!wordFits)
				ok = false;
		}
		return lines;
	}

	/// <summary>
	/// Client text of a record from name and surname, in the order asked; fits is false when the
	/// text is longer than a string field of the analyzer (it is then cut when stored).
	/// </summary>
	public static string MapNameSurname(bool surnameFirst, string name, string surname, out bool fits)
	{
		string first = (surnameFirst ? surname : name)?.Trim() ?? string.Empty;
		string second = (surnameFirst ? name : surname)?.Trim() ?? string.Empty;
		string client = (first + " " + second).Trim();
		fits = Encoding.UTF8.GetByteCount(client) <= DataStructs.STRING_DATA_LENGTH - 1;
		return client;
	}

	private static byte[] FitToBytes(Encoding encoding, string value, int maxBytes, out bool fits)
	{
		fits = true;
		if (maxBytes < 0)
			maxBytes = 0;
		while (encoding.GetByteCount(value) > maxBytes)
		{
			fits = false;
			value = value.Substring(0, value.Length - 1);
			if (value.Length > 0 && char.IsHighSurrogate(value[value.Length - 1]))
				value = value.Substring(0, value.Length - 1);
		}
		return encoding.GetBytes(value);
	}
}
