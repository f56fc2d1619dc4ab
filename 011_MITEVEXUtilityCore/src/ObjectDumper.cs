/*
 * Renders an object as indented text for logs. Dump writes the type name and then each runtime
 * field and/or property with its value. FormatValue chooses a format by the value's type and
 * recurses into Dump for array items and nested objects. depthCurr drops by one per nesting level,
 * and once it falls below zero, nested objects are no longer expanded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace MITEVEX.Utility.Core;

public class ObjectDumper
{
	/// <summary>
	/// o must not be null. With the defaults of 1 and 1, members are formatted at depth 0 and the
	/// objects they hold are dumped once more; objects below that print as "[OBJECT]" plus their
	/// ToString.
	/// </summary>
	public static string Dump(object o, bool getFields, bool getProps, int depthTotal = 1, int depthCurr = 1)
	{
		string text = "";
		// The indentation is depthTotal minus depthCurr tabs: none at the top level and one at the
		// next.
		for (int i = 0; i < depthTotal - depthCurr; i++)
		{
			text += "\t";
		}

		StringBuilder stringBuilder = new StringBuilder();
		Type type = o.GetType();
		// Primitive values such as int or bool are returned as the indentation plus their
		// ToString.
		if (type.IsPrimitive)
		{
			return text + o;
		}

		IEnumerable<MemberInfo> first = new List<MemberInfo>();
		if (getFields)
		{
			// GetRuntimeFields includes non-public and inherited fields, so when both flags are
			// set, an auto-property also appears as its backing field.
			first = type.GetRuntimeFields();
		}

		IEnumerable<MemberInfo> second = new List<MemberInfo>();
		if (getProps)
		{
			second = type.GetRuntimeProperties();
		}

		stringBuilder.Append(Environment.NewLine);
		stringBuilder.Append(text + "-" + type.Name + Environment.NewLine);
		foreach (MemberInfo item in first.Concat(second))
		{
			object obj = item.TryGetValue(o);
			for (int j = 0; j <= depthTotal - depthCurr; j++)
			{
				stringBuilder.Append("\t");
			}

			stringBuilder.Append(" - " + item.Name);
			stringBuilder.Append(": ");
			stringBuilder.Append(FormatValue(obj, item.Name, getFields, getProps, depthTotal, depthCurr - 1));
			stringBuilder.Append(Environment.NewLine);
		}

		return stringBuilder.ToString();
	}

	private static string FormatValue(object o, string memberName, bool getFields, bool getProps, int depthTotal, int depthCur)
	{
		if (o == null)
		{
			return "null";
		}

		if (!(o is string result))
		{
			if (o is byte[] value2)
			{
				return Utility.Stringify(value2) + " - " + TextUtils.ToUTF8String(value2);
			}

			if (o is char[] array)
			{
				// The text stops at the first NUL character.
				return new string(array.TakeWhile((char c) => c > '\0').ToArray());
			}

			if (o is Array items)
			{
				string text = "";
				int num = 0;
				// Below depth zero every item is skipped, and the array renders as an empty
				// string. Items are dumped with both fields and properties, whatever the caller
				// asked for.
				foreach (object item in items)
				{
					if (depthCur < 0)
					{
						continue;
					}

					string itemDump = (item == null) ? "null" : Dump(item, getFields: true, getProps: true, depthTotal, depthCur);
					text += $"{itemDump} [{num++}]";
					// The elements of this member must be boxed ushort values; each one gets its
					// packed date appended.
					if (memberName == "sectorsStartDates")
					{
						text += ((ushort)item).FromIndexFormat();
					}

					text += Environment.NewLine;
				}

				return text;
			}

			if (o is ushort u16)
			{
				// X2 and X4 set a minimum digit count: 4660 prints as "4660 [0x1234]" and 10 as
				// "10 [0x0A]".
				return $"{u16} [0x{u16:X2}]";
			}

			if (o is uint u32)
			{
				// A uint named Timestamp also gets the date that Utility.DateTimeFromSNTP
				// produces.
				return $"{u32} [0x{u32:X4}]" + ((memberName == "Timestamp") ? (" " + Utility.DateTimeFromSNTP(u32).ToString()) : "");
			}

			if (o is float f32)
			{
				return $"{f32:F2}";
			}

			if (o is byte b)
			{
				return $"{b}";
			}

			if (o is ulong u64)
			{
				return $"{u64}";
			}

			if (o is bool flag)
			{
				return flag.ToString();
			}

			object obj = o;
			try
			{
				if (o.GetType().IsEnum)
				{
					return obj.ToString();
				}
			}
			catch
			{
			}

			// Types not matched above, such as int or double, also arrive here; Dump returns such
			// primitives as their value after the indentation tabs.
			if (depthCur >= 0)
			{
				return Dump(o, getFields: true, getProps: true, depthTotal, depthCur);
			}

			return "[OBJECT]" + o;
		}

		return result;
	}
}
