/*
 * Stores and reads single preference values through MAUI Preferences, inside a shared container
 * named per platform. The key is the simple name of the type argument T, so each T stands for one
 * setting. The setter picks the stored type from the runtime value. Each getter picks it from the
 * type of its default value.
 */
using AASW15.Functions;
using Microsoft.Maui.Storage;
using System;

namespace AASW15.Services
{
    public class PrefService : IPrefService
    {
        /// <summary>
        /// Android uses "AASW15" as the container and every other platform uses "AASW16".
        /// </summary>
        public string SHARED_NAME
        {
            get
            {
                return Microsoft.Maui.Controls.Device.RuntimePlatform == Microsoft.Maui.Controls.Device.Android
                    ? "AASW15"
                    : "AASW16";
            }
        }

        /// <summary>
        /// T gives only the key. For example, Set&lt;APP_SURNAME_FIRST&gt;(true) writes a bool
        /// under "APP_SURNAME_FIRST". Values that are not string, bool, int or long throw
        /// NotImplementedException.
        /// </summary>
        public void Set<T>(object val)
        {
            switch (val)
            {
                case string v:
                    Preferences.Set(typeof(T).Name, v, SHARED_NAME);
                    break;
                case bool v:
                    Preferences.Set(typeof(T).Name, v, SHARED_NAME);
                    break;
                case int v:
                    Preferences.Set(typeof(T).Name, v, SHARED_NAME);
                    break;
                case long v:
                    Preferences.Set(typeof(T).Name, v, SHARED_NAME);
                    break;
                default:
                    throw new NotImplementedException($"Unsupported type {val.GetType()}");
            }
        }

        /// <summary>
        /// With allowEmptyValue false, a stored empty or whitespace string is replaced by the
        /// default, so "  " returns defaultValue.
        /// </summary>
        public string Get<T>(string defaultValue = "", bool allowEmptyValue = true)
        {
            var str = Preferences.Get(typeof(T).Name, defaultValue, SHARED_NAME);
            if (!allowEmptyValue && string.IsNullOrWhiteSpace(str))
            {
                //ESCLUDI se empty
                return defaultValue;
            }
            return str;
        }

        /// <summary>
        /// The bool, int and long overloads are chosen by the default's type and return the default
        /// when the key is missing.
        /// </summary>
        public bool Get<T>(bool defaultValue)
        {
            return Preferences.Get(typeof(T).Name, defaultValue, SHARED_NAME);
        }

        public int Get<T>(int defaultValue)
        {
            return Preferences.Get(typeof(T).Name, defaultValue, SHARED_NAME);
        }

        public long Get<T>(long defaultValue)
        {
            return Preferences.Get(typeof(T).Name, defaultValue, SHARED_NAME);
        }
    }
}
