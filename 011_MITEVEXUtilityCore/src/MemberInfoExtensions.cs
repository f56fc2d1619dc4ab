/*
 * Two helpers used when dumping objects: one reads a member's value without throwing, and the
 * other formats a date packed into a ushort.
 */
using System;
using System.Reflection;

namespace MITEVEX.Utility.Core;

internal static class MemberInfoExtensions
{
	/// <summary>
	/// Any failure, including a member that is neither a field nor a property, returns the text
	/// "{message}" as the value.
	/// </summary>
	internal static object TryGetValue(this MemberInfo member, object element)
	{
		object result;
		try
		{
			if (member is FieldInfo fieldInfo)
			{
				result = fieldInfo.GetValue(element);
			}
			else if (member is PropertyInfo propertyInfo)
			{
				result = propertyInfo.GetValue(element);
			}
			else
			{
				Exception ex = new Exception("Nor field neither property");
				throw ex;
			}
		}
		catch (Exception ex2)
		{
			result = "{" + ex2.Message + "}";
		}

		return result;
	}

	/// <summary>
	/// Bits 9–15 hold the years after 2000, bits 5–8 the month and bits 0–4 the day, so 33 gives
	/// "2000-01-01". Values are not range-checked.
	/// </summary>
	internal static string FromIndexFormat(this ushort index)
	{
		ushort year = (ushort)((index >> 9) + 2000);
		byte month = (byte)((index & 0x1E0) >> 5);
		byte day = (byte)(index & 0x1F);
		return year.ToString("D4") + "-" + month.ToString("D2") + "-" + day.ToString("D2");
	}
}
