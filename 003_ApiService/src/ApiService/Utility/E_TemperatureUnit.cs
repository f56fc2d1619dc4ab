/*
 * Byte temperature unit: 0 for Celsius, 1 for Fahrenheit.
 */
namespace ApiService.Utility
{
    public enum e_TemperatureUnit : byte
    {
        Celsius = 0,
        Fahrenheit = 1,
    }
}
