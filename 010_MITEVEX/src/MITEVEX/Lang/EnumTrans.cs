using System.Collections.Generic;
namespace MITEVEX.Lang
{
 // T: enum, keep it clean
 public class EnumTrans<T> where T : struct
 {
  // lookup into resources
  public T Enum { get; set; }

  // translation
  public string Trans { get; set; }

  // help for user to be able to lookup enum classes (Trova(list, Alarm) -> { Enum: Alarm, Trans: "Allarme" })
  static public EnumTrans<T> Trova(List<EnumTrans<T>> list, T val)
  {
   if (list != null)
    foreach (EnumTrans<T> t in list)
     if (t.Enum.Equals(val))
      return t;
   // A null list or no match returns null.
   return null;
  }

  // help for user to be able to lookup enum classes (Trova(list, "Alarm") -> { Enum: Alarm, Trans: "Allarme" })
  static public EnumTrans<T> Trova(List<EnumTrans<T>> list, string enumToEval)
  {
   if (!string.IsNullOrWhiteSpace(enumToEval))
   {
    // TryParse is case-sensitive here and also accepts numeric strings, which may name no defined
    // member.
    if (System.Enum.TryParse(enumToEval, out T t))
     return Trova(list, t);
   }
   return null;
  }
 }
}
