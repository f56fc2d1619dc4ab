/*
 * Declares an attribute that marks enum members with a maximum length and two mode flags, and
 * extension methods that read those values back from e_DatabaseMappableFields members through
 * reflection. Each extension finds the member's field, takes the first DatabaseFieldAttribute and
 * returns one of its properties. If the lookup throws, for example because First finds no
 * attribute, the extension writes the exception to the console and returns a fallback: 0 for the
 * length, true for ChemistMode and false for J1Mode.
 */
using EllaLio.Core.Data.Models;
using System;
using System.Linq;

namespace EllaLio.Core.Data.Attributes;

/// <summary>
/// Only fields, such as enum members, can carry this attribute, and its three values are fixed by
/// the constructor at declaration.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class DatabaseFieldAttribute : Attribute
{
	public int MaxLength { get; set; }
	public bool ChemistMode { get; set; }
	public bool J1Mode { get; set; }

	public DatabaseFieldAttribute(int maxLength, bool chemist, bool j1Mode)
	{
		MaxLength = maxLength;
		ChemistMode = chemist;
		J1Mode = j1Mode;
	}
}

public static class DatabaseFieldExtensions
{
	public static int GetMaxLength(this e_DatabaseMappableFields fieldName)
	{
		try
		{
			var enumType = typeof(e_DatabaseMappableFields);
			var item = Enum.GetName(enumType, fieldName);
			var attrs = enumType.GetField(fieldName.ToString()).GetCustomAttributes(typeof(DatabaseFieldAttribute), false);
			var field = attrs.First() as DatabaseFieldAttribute;
			return field.MaxLength;
		}
		catch (Exception ex)
		{
			Console.WriteLine("EX " + ex);
		}
		// Reached only after the lookup threw, so callers cannot tell a length of 0 from a missing
		// attribute.
		return 0;
	}

	public static bool ChemistMode(this e_DatabaseMappableFields fieldName)
	{
		try
		{
			var enumType = typeof(e_DatabaseMappableFields);
			var item = Enum.GetName(enumType, fieldName);
			var attrs = enumType.GetField(fieldName.ToString()).GetCustomAttributes(typeof(DatabaseFieldAttribute), false);
			var field = attrs.First() as DatabaseFieldAttribute;
			return field.ChemistMode;
		}
		catch (Exception ex)
		{
			Console.WriteLine($"EX {ex}");
		}
		// This fallback differs from the one in J1Mode: a member without the attribute counts as
		// ChemistMode true.
		return true;
	}
	public static bool J1Mode(this e_DatabaseMappableFields fieldName)
	{
		try
		{
			var enumType = typeof(e_DatabaseMappableFields);
			var item = Enum.GetName(enumType, fieldName);
			var attrs = enumType.GetField(fieldName.ToString()).GetCustomAttributes(typeof(DatabaseFieldAttribute), false);
			var field = attrs.First() as DatabaseFieldAttribute;
			return field.J1Mode;
		}
		catch (Exception ex)
		{
			Console.WriteLine($"EX {ex}");
		}
		return false;
	}
}
