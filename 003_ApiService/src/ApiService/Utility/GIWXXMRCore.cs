/*
 * Steps a short setpoint up or down inside inclusive minimum and maximum limits, by 10 in fast
 * mode when that still fits the range and otherwise by 1. The new value comes back through the out
 * parameter, and the bool reports whether a value was set. A separate check tests a temperature
 * against a fixed range.
 */
namespace ApiService.Utility;

public static class GIWXXMRCore
{
    public static bool RaiseSetpoint(bool fastMode, short setpoint, out short setpointUpdated, short minTempLimit, short maxTempLimit)
    {
        // A value below the minimum is lifted to it first, so stepping starts from the lower
        // limit.
        if (setpoint < minTempLimit)
            setpoint = minTempLimit;

        // At or above the maximum, the result is the limit itself and still reports true.
        if (setpoint >= maxTempLimit)
        {
            setpointUpdated = maxTempLimit;
            return true;
        }

        // Example: setpoint 395, max 400, fast mode: 405 exceeds 400, so the +1 branch gives 396.
        if (fastMode && (setpoint+10) <= maxTempLimit)
        {
            setpointUpdated = (short)(setpoint + 10);
            return true;
        }

        if ((setpoint+1) <= maxTempLimit)
        {
            setpointUpdated = (short)(setpoint + 1);
            return true;
        }

        setpointUpdated = setpoint;
        return false;
    }

    public static bool LowerSetpoint(bool fastMode, short setpoint, out short setpointUpdated, short minTempLimit, short maxTempLimit)
    {
        // Example: setpoint 500, min 50, max 400, fast mode: the value is clamped to 400, then
        // stepped to 390.
        if (setpoint <= minTempLimit)
        {
            setpointUpdated = minTempLimit;
            return true;
        }

        if (setpoint > maxTempLimit)
            setpoint = maxTempLimit;

        if (fastMode && (setpoint - 10) >= minTempLimit)
        {
            setpointUpdated = (short)(setpoint - 10);
            return true;
        }

        if ((setpoint - 1) >= minTempLimit)
        {
            setpointUpdated = (short)(setpoint - 1);
            return true;
        }

        setpointUpdated = setpoint;
        return false;
    }

    public static bool ValidTemperature(short temperature)
    {
        // Both ends are inclusive: 50 and 400 pass, and 49 and 401 fail.
        return (temperature >= 50) && (temperature <= 400);
    }
}
