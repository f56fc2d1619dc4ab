/*
 * Marker for enum fields; marked types count both as gas-removable and as gas sensors.
 */
using System;
namespace EllaLio.Core.Data.Attributes;

[AttributeUsage(AttributeTargets.Field)]
public class GasRemovableAttribute : Attribute
{
	public GasRemovableAttribute() { }
}
