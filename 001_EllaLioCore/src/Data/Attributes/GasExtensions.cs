/*
 * Uses reflection to check which marker attributes a MEAS_TYPE_ENUM member carries. A removable
 * type is one with GasRemovableAttribute, and a gas sensor has either that attribute or
 * GasKindMeasureAttribute, so every removable type also counts as a sensor.
 */
using EllaLio.Core.Data.Analyzer;
using System;

namespace EllaLio.Core.Data.Attributes;

public static class GasExtensions
{
	public static bool IsGasRemovable(this MEAS_TYPE_ENUM measType)
	{
		Type type = measType.GetType();
		string name = Enum.GetName(type, measType);
		// For a value that no member defines, GetName gives null, and GetField then throws.
		return type.GetField(name).IsDefined(typeof(GasRemovableAttribute), false);
	}

	public static bool IsGasSensor(this MEAS_TYPE_ENUM measType)
	{
		Type type = measType.GetType();
		string name = Enum.GetName(type, measType);
		return type.GetField(name).IsDefined(typeof(GasRemovableAttribute), false) || type.GetField(name).IsDefined(typeof(GasKindMeasureAttribute), false);
	}
}
