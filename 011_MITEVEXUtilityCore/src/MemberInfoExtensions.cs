using System;
using System.Reflection;

namespace MITEVEX.Utility.Core;

internal static class MemberInfoExtensions
{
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

	internal static string FromIndexFormat(this ushort index)
	{
		ushort num = (ushort)((index >> 9) + 2000);
		byte num2 = (byte)((index & 0x1E0) >> 5);
		byte b = (byte)(index & 0x1F);
		return num.ToString("D4") + "-" + num2.ToString("D2") + "-" + b.ToString("D2");
	}
}
