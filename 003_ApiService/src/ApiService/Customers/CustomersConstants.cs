using System.Reflection;
using ApiService.Models;
using ApiService.Utility;

namespace ApiService.Customers
{
    public static class CustomersConstants
    {
        public const string Galrelia = "galrelia";
        public const string Jalnetro = "jalnetro";
        public const string Dortemex = "dortemex";
        public const string Anon = "anonymous";

        /// <summary>
        /// Gets the FieldID associated to the name in the current e_DevId
        /// </summary>
        /// <param name="fieldName">The name of the parameter field</param>
        /// <param name="devId">The device id whose parameters type is inspected</param>
        /// <returns>The field id resolved or <c>0</c></returns>
        public static byte GetFieldId(this string fieldName, e_DevId devId)
        {
            // An unknown device type or field name gives 0, the same result as a field without the
            // attribute.
            FieldInfo memInfo = devId.GetParametersType()?.GetField(fieldName);

            if (memInfo != null && memInfo.IsDefined(typeof(IdAssociationAttribute), false))
            {
                foreach (object obj in memInfo.GetCustomAttributes(false))
                {
                    // The first IdAssociationAttribute found supplies the id.
                    if (obj is IdAssociationAttribute atr)
                    {
                        return atr.FieldID;
                    }
                }
            }

            return 0;
        }

        public static string GalreliaAudience = "YOUR_GALRELIA_FIREBASE_PROJECT_ID";
        public static string JalnetroAudience = "YOUR_JALNETRO_FIREBASE_PROJECT_ID";
        public static string DortemexAudience = "YOUR_DORTEMEX_FIREBASE_PROJECT_ID";
        public static string AnonAudience = "YOUR_ANON_FIREBASE_PROJECT_ID";
    }
}
