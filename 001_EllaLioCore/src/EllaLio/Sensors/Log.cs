/*
 * Forwards error and information messages, with their template and values, to the shared MITEVEX
 * logger for the sensor classes.
 */
using System;

namespace EllaLio.Sensors
{
    class Log
    {
        internal static void E(Exception ex,string template,params object[] propertyValues)
        {
            MITEVEX.Utility.Core.Logger.E(ex, template, propertyValues);
        }

        internal static void I(string template, params object[] propertyValues)
        {
            MITEVEX.Utility.Core.Logger.i(template, propertyValues);
        }
    }
}
