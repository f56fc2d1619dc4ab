/*
 * Marker for enum fields; IsGasSensor treats any type marked with it as a gas sensor.
 */
using System;
namespace EllaLio.Core.Data.Attributes;

[AttributeUsage(AttributeTargets.Field)]
public class GasKindMeasureAttribute : Attribute
{
	public GasKindMeasureAttribute() { }
}
