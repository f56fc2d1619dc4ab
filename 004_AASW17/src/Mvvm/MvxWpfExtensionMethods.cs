/*
 * Reflection helpers that test for and read the MvxRegionAttribute on a view type.
 */
using System;
using System.Linq;

namespace AASW17.Mvvm
{
    public static class MvxWpfExtensionMethods
    {
        public static bool HasRegionAttribute(this Type view)
        {
            return view.GetCustomAttributes(typeof(MvxRegionAttribute), true).Any();
        }

        public static string GetRegionName(this Type view)
        {
            var customAttributes = view.GetCustomAttributes(typeof(MvxRegionAttribute), true);
            // Unlike HasRegionAttribute, a view without the attribute throws here.
            if (!customAttributes.Any())
                throw new InvalidOperationException("The MvxWpfView has no region attribute");

            var regionAttribute = (MvxRegionAttribute)customAttributes.First();
            return regionAttribute.Name;
        }
    }
}
