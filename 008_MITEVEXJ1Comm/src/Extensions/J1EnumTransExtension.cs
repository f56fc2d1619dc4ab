/*
 * Looks up J1EnumTrans entries in a mixed list of objects by measure type and position. Items of
 * other types are skipped. A null list gives null from J1EnumFind and false from J1EnumAny. The
 * overloads that take an entry copy its Enum and Pos, so that entry must not be null.
 */
using MITEVEX.J1Comm.Data;
using System.Collections.Generic;
using System.Linq;
using sw.j1grpc;
using MITEVEX.Lang.Core;

namespace MITEVEX.J1Comm.Extensions
{
    public static class J1EnumTransExtension
    {
        public static J1EnumTrans J1EnumFind(this IEnumerable<object> items, MeasureType type, short pos)
        {
            // Returns the first match. Later duplicates with the same type and position are never
            // reached.
            return items?.FirstOrDefault(i => i is J1EnumTrans item && item.Enum == type && item.Pos == pos) as J1EnumTrans;
        }

        public static J1EnumTrans J1EnumFind(this IEnumerable<object> items, J1EnumTrans item)
        {
            return J1EnumFind(items, item.Enum, item.Pos);
        }

        public static bool J1EnumAny(this IEnumerable<object> items, MeasureType type, short pos)
        {
            // False when the list is null, because the null result is compared with null.
            return items?.FirstOrDefault(i => i is J1EnumTrans item && item.Enum == type && item.Pos == pos) as J1EnumTrans != null;
        }

        public static bool J1EnumAny(this IEnumerable<object> items, J1EnumTrans item)
        {
            return J1EnumAny(items, item.Enum, item.Pos);
        }
    }
}
